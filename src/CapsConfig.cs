using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The game's tables, read from the rows of "Config": stages, blockers, hard stages, first-clear
/// rewards, item prices, gift bags, piggy tiers, unlock stages; and the reward-string parser.
/// </summary>
public class CapsConfig
{
    /// <summary>A blocker between two map areas and the stage it stands at.</summary>
    public class BlockerData
    {
        public int Stage;
    }

    /// <summary>A gift bag of the store's table.</summary>
    public class GiftBagData
    {
        public int type;
        public int PayIndex;
        public GameRewards Rewards;
    }

    /// <summary>The stages of one map area.</summary>
    public const int StagesPerArea = 40;

    public static CapsConfig Instance;

    public static int TotalStageCount;
    /// <summary>All blockers, by stage.</summary>
    public static List<BlockerData> Blockers;
    /// <summary>The blockers of each map area (StagesPerArea stages each).</summary>
    public static List<List<BlockerData>> MapBlockers;
    public static List<HardStage> HardStages;
    public static List<GiftBagData> GiftBags;
    public static float[] MapAreaEndPoszArray;

    static Dictionary<int, LevelRewards> m_levelRewards;
    static Dictionary<PurchasedItem, int> m_itemPrices;

    public int OpenDailyRewardsStageNum;
    public int OpenMissionStageNum;
    public int OpenChallengeStageNum;
    public Dictionary<PiggyType, PiggyData> PiggyConfigMap;

    /// <summary>Loads the tables and becomes Instance.</summary>
    public CapsConfig()
    {
        Instance = this;
        ConfigOperator config = new ConfigOperator();
        TotalStageCount = config.GetIntValue("TotalStageCount");
        OpenDailyRewardsStageNum = config.GetIntValue("OpenDailyRewardsStageNum");
        OpenMissionStageNum = config.GetIntValue("OpenMissionStageNum");
        OpenChallengeStageNum = config.GetIntValue("OpenChallengeStageNum");
        Blockers = config.GetRows("Blocker").Select(r => new BlockerData { Stage = r[1].ToInt() }).OrderBy(b => b.Stage).ToList();
        MapBlockers = Enumerable.Range(0, (TotalStageCount + StagesPerArea - 1) / StagesPerArea)
            .Select(a => Blockers.Where(b => (b.Stage - 1) / StagesPerArea == a).ToList()).ToList();
        HardStages = config.GetRows("HardStage").Select(r => new HardStage { StageNum = r[1].ToInt(), Rewards = TranslateStrToRewards(r[2]) }).ToList();
        m_levelRewards = config.GetRows("LevelReward").ToDictionary(r => r[1].ToInt(), r => new LevelRewards { rewards = TranslateStrToRewards(r[2]) });
        m_itemPrices = config.GetRows("ItemPrice").ToDictionary(r => ParseItem(r[1]), r => r[2].ToInt());
        GiftBags = config.GetRows("GiftBag").Select(r => new GiftBagData { type = r[1].ToInt(), PayIndex = r[2].ToInt(), Rewards = TranslateStrToRewards(r[3]) }).ToList();
    }

    /// <summary>The hard stage of that number, or null when the stage is not hard.</summary>
    public static HardStage GetHardStage(int stage)
    {
        return HardStages.FirstOrDefault(h => h.StageNum == stage);
    }

    /// <summary>The rewards for the first clear of the stage, or null when it has none.</summary>
    public static LevelRewards GetLevelRewards(int stage)
    {
        LevelRewards rewards;
        return m_levelRewards.TryGetValue(stage, out rewards) ? rewards : null;
    }

    /// <summary>The item's price in coins.</summary>
    public static int GetItemPrice(PurchasedItem item)
    {
        return m_itemPrices[item];
    }

    /// <summary>
    /// Parses a reward string: entries separated by ',', each "Name:Value" or "Name:Value:Hours".
    /// Name is Gold, PetPoint or Gift, or else an item of PurchasedItem; Hours is the item's time
    /// limit. Example: "Gold:100,ItemDrawChance:2,Item_InfiniteHeart:1:2".
    /// </summary>
    public static GameRewards TranslateStrToRewards(string text)
    {
        GameRewards rewards = new GameRewards();
        foreach (string entry in text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] parts = entry.Split(':');
            GameRewards.RewardValue reward = new GameRewards.RewardValue { Value = parts[1].ToInt(), TimeLimit = parts.Length > 2 ? parts[2].ToInt() : 0 };
            if (!Enum.TryParse(parts[0], out reward.Type) || reward.Type == GameRewardType.Item)
            {
                reward.Type = GameRewardType.Item;
                reward.ItemId = ParseItem(parts[0]);
            }
            rewards.Items.Add(reward);
        }
        return rewards;
    }

    static PurchasedItem ParseItem(string name)
    {
        return (PurchasedItem)Enum.Parse(typeof(PurchasedItem), name);
    }

    /// <summary>
    /// Loads the piggy tiers, rows "Piggy tier openLevel stars minOpenCoin maxCoin timeLimitDays price
    /// unFullRewards fullRewards" (rewards as item reward strings).
    /// </summary>
    public void LoadPiggyConfig()
    {
        PiggyConfigMap = new ConfigOperator().GetRows("Piggy").Select(r => new PiggyData
        {
            id = (int)Enum.Parse(typeof(PiggyType), r[1]),
            openLevel = r[2].ToInt(),
            stars = r[3].ToInt(),
            minOpenCoin = r[4].ToInt(),
            maxCoin = r[5].ToInt(),
            timeLimit = r[6].ToInt(),
            price = r[7].ToFloat(),
            unFullReward = TranslateStrToRewards(r[8]).Items.ToDictionary(v => v.ItemId, v => v.Value),
            fullReward = TranslateStrToRewards(r[9]).Items.ToDictionary(v => v.ItemId, v => v.Value),
        }).ToDictionary(p => (PiggyType)p.id, p => p);
    }
}
