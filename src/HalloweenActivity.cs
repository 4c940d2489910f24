/*
 * Halloween festival activity. It loads its settings through FestivalManager, turns active only
 * when enabled, in date and unlocked, and resets progress on failure to checkpoint 0 or 5.
 */
using Object = UnityEngine.Object;
using System.Collections.Generic;
using System;

public class HalloweenActivity  : FestivalActivity
{
    public HalloweenActivity()
    {
        // Needs FestivalManager.Instance already assigned, which its constructor does before Init.
        FestivalManager.Instance.LoadActivityConfig("HalloweenActivity", this);

        Init();
    }

    public override void RefreshActive()
    {
        if (!GameEnviroment.Instance.OpenHalloween)
        {
            IsActive = false;
            return;
        }
        // Inactive once the countdown reaches zero or the player's available stage count is below
        // openLevel.
        if (GetActivityCountDown().CompareTo(TimeSpan.Zero) <= 0 || LocalUser.Current.StageAvailableCount < openLevel)
        {
            IsActive = false;
        }
        else
        {
            IsActive = true;
            // Becoming active also makes Halloween the current festival.
            FestivalManager.Instance.SetCurrentActivity(FestivalType.Halloween);
        }
    }

    public override string GetActivityStage(int stageId, int seed = 0)
    {
        return stages[stageId][0];
    }

    public override void ShowFestivalMap()
    {
        UIWindowManager.Singleton.GetUIWindow<UIHalloweenMap>().ShowWindow();
    }

    public override void LevelFail()
    {
        // The result is ignored, so a failure with no energy still resets progress.
        energy.UseEnergy();
        // Checkpoint after stage 5: finishing 7 then failing returns to 5 with current stage 6.
        // Finishing 3 then failing returns to 0 with current stage 1.
        if (FinishedStageId > 4)
        {
            FinishedStageId = 5;
        }
        else
        {
            FinishedStageId = 0;
        }
        currentStageId = FinishedStageId + 1;
    }

    public override void AllLevelFinished()
    {
        FinishedStageId = 0;
        currentStageId = FinishedStageId + 1;
    }

    /// <summary>
    /// index is unused. Returns the items of the first reward whose IsSendRewards accepts
    /// FinishedStageId, or null.
    /// </summary>
    public override List<GameRewards.RewardValue> GetRewardItems(int index = -1)
    {
        for(int i = 0; i < rewards.Count; i++)
        {
            if(rewards[i].IsSendRewards(FinishedStageId) == true)
            {
                return rewards[i].rewardItems.Items;
            }
        }
        return null;
    }

    //获取活动体力
    public override int GetActivityEnergy()
    {
        return energy.EnergyCount;
    }
}
