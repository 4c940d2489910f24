using System.Collections.Generic;

/// <summary>
/// The game's tables: stages, blockers, hard stages, item prices, gift bags, piggy tiers, unlock stages, and the reward-string parser.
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

    public static CapsConfig Instance;

    public static int TotalStageCount;
    public static List<BlockerData> Blockers = new List<BlockerData>();
    /// <summary>The blockers of each map area.</summary>
    public static List<List<BlockerData>> MapBlockers = new List<List<BlockerData>>();
    public static List<HardStage> HardStages = new List<HardStage>();
    public static List<GiftBagData> GiftBags = new List<GiftBagData>();
    public static float[] MapAreaEndPoszArray;

    public int OpenDailyRewardsStageNum;
    public int OpenMissionStageNum;
    public int OpenChallengeStageNum;
    public Dictionary<PiggyType, PiggyData> PiggyConfigMap;

    /// <summary>The hard stage of that number, or null when the stage is not hard.</summary>
    public static HardStage GetHardStage(int stage)
    {
        throw new System.NotImplementedException();
    }

    public static int GetItemPrice(PurchasedItem item)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>Parses a reward string into rewards.</summary>
    public static GameRewards TranslateStrToRewards(string text)
    {
        throw new System.NotImplementedException();
    }

    public void LoadPiggyConfig()
    {
        throw new System.NotImplementedException();
    }
}
