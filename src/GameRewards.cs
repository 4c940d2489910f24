using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A list of rewards (gold, pet points, items) parsed from a reward string or built in code.
/// </summary>
public class GameRewards
{
    /// <summary>One reward: its kind, amount, item and time limit in hours (0 for none).</summary>
    public class RewardValue
    {
        public GameRewardType Type;
        public int Value;
        public PurchasedItem ItemId;
        public int TimeLimit;
    }

    public List<RewardValue> Items = new List<RewardValue>();

    public GameRewards()
    {
    }

    /// <summary>A copy whose items can be changed without touching the original.</summary>
    public GameRewards(GameRewards other)
    {
        Items = other.Items.Select(v => new RewardValue { Type = v.Type, Value = v.Value, ItemId = v.ItemId, TimeLimit = v.TimeLimit }).ToList();
    }
}
