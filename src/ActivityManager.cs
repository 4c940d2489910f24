using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The lucky-draw wheel's data: its twelve rewards, the draw odds and the event dates; and the sale's dates.
/// Dates in the tables are month-day ("12-20"); an end before its start runs into the next year.
/// </summary>
public class ActivityManager
{
    /// <summary>One slot of the wheel.</summary>
    public class ActivityLuckyDrawReward
    {
        public bool isGoldBoard;
        public GameRewards rewards;
        public int sellPrice;
        /// <summary>Odds of this slot in a ticket or video draw.</summary>
        public int weight;
        /// <summary>Odds of this slot in a coin draw.</summary>
        public int goldWeight;
    }

    /// <summary>A scripted run of draw results, as slot indices.</summary>
    public class LuckyDrawSec
    {
        public int[] sec;
    }

    public static ActivityManager Singleton;

    public List<LuckyDrawSec> LuckyDrawRandSec = new List<LuckyDrawSec>();

    static readonly string[] Separators = { "\t", " " };

    List<string[]> m_drawRows;
    List<string[]> m_saleRows;
    List<ActivityLuckyDrawReward> m_drawRewards;

    public ActivityManager()
    {
        Singleton = this;
        ConfigOperator config = new ConfigOperator();
        // Columns: start, end, gold board (0/1), reward, sell price, weight, coin-draw weight.
        m_drawRows = config.ReadTextTable(ResourceManager.Singleton.LoadTextFile("LuckyDraw"), Separators);
        // Columns: start, end.
        m_saleRows = config.ReadTextTable(ResourceManager.Singleton.LoadTextFile("SaleActivity"), Separators);
        foreach (string[] row in config.ReadTextTable(ResourceManager.Singleton.LoadTextFile("LuckyDrawSec"), Separators))
        {
            LuckyDrawRandSec.Add(new LuckyDrawSec { sec = row.Select(s => s.ToInt()).ToArray() });
        }
        CheckLuckyDrawActivityDate();
    }

    public List<ActivityLuckyDrawReward> GetLuckyDrawRewardData()
    {
        return m_drawRewards;
    }

    /// <summary>Takes the wheel of the first twelve rows whose dates cover today.</summary>
    public void CheckLuckyDrawActivityDate()
    {
        m_drawRewards = m_drawRows.Where(r => CoversToday(r[0], r[1])).Take(12).Select(r => new ActivityLuckyDrawReward
        {
            isGoldBoard = r[2] == "1",
            rewards = CapsConfig.TranslateStrToRewards(r[3]),
            sellPrice = r[4].ToInt(),
            weight = r[5].ToInt(),
            goldWeight = r[6].ToInt(),
        }).ToList();
    }

    /// <summary>The slot won by a ticket or video draw.</summary>
    public int LuckyDrawRandCooky()
    {
        return Draw(r => r.weight);
    }

    /// <summary>The slot won by a coin draw.</summary>
    public int LuckyDrawRandCookyGold()
    {
        return Draw(r => r.goldWeight);
    }

    /// <summary>Whether a row of the sale table covers today.</summary>
    public bool IsSaleActive()
    {
        return m_saleRows.Any(r => CoversToday(r[0], r[1]));
    }

    int Draw(Func<ActivityLuckyDrawReward, int> weight)
    {
        int roll = UnityEngine.Random.Range(0, m_drawRewards.Sum(weight));
        int slot = 0;
        while (roll >= weight(m_drawRewards[slot]))
        {
            roll -= weight(m_drawRewards[slot]);
            slot++;
        }
        return slot;
    }

    static bool CoversToday(string start, string end)
    {
        int today = GlobalVars.TimeNow.Month * 100 + GlobalVars.TimeNow.Day;
        int from = MonthDay(start);
        int to = MonthDay(end);
        return from <= to ? from <= today && today <= to : today >= from || today <= to;
    }

    static int MonthDay(string date)
    {
        string[] parts = date.Split('-');
        return parts[0].ToInt() * 100 + parts[1].ToInt();
    }
}
