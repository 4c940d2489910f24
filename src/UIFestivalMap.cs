/*
 * Turns festival mode on when shown and draws the page of stage points that holds the current
 * stage of FestivalManager's current activity. It then pops up any won rewards once. OnUpdate
 * refreshes energy and time every frame and enables play only with energy and time left. Playing
 * stores the stage number in GlobalVars and pops up UIStageInfo. Buying energy spends coins, and
 * closing turns festival mode off before the manager closes the map.
 */
using System;

/// <summary>
/// The map of the current festival: its stages, progress, energy and time left. The play button
/// starts the current festival stage; the close button leaves festival mode.
/// </summary>
public class UIFestivalMap : UIWindow
{
    private UILabel m_timeTxt;
    private UILabel m_energyTxt;
    private UILabel m_energyTimeTxt;
    private UILabel m_progressTxt;
    private UIButton m_playBtn;

    public override void OnCreate()
    {
        base.OnCreate();
        m_timeTxt = GetChildComponent<UILabel>("TimeTxt");
        m_energyTxt = GetChildComponent<UILabel>("EnergyTxt");
        m_energyTimeTxt = GetChildComponent<UILabel>("EnergyTimeTxt");
        m_progressTxt = GetChildComponent<UILabel>("ProgressTxt");
        m_playBtn = GetChildComponent<UIButton>("PlayBtn");
        AddChildComponentMouseClick("PlayBtn", OnPlay);
        AddChildComponentMouseClick("BuyEnergyBtn", OnBuyEnergy);
        AddChildComponentMouseClick("CloseBtn", OnClose);
    }

    public override void OnShow()
    {
        base.OnShow();
        FestivalManager.Instance.isFestivalMode = true;
        FestivalActivity activity = FestivalManager.Instance.CurrentActivity;
        // The page is the first map whose lastStage is at or past the current stage. For example,
        // with pages 1–10 and 11–20 and current stage 13, the second page is picked.
        FestivalMap page = activity.maps.Find(m => activity.currentStageId <= m.lastStage);
        for (int id = page.firstStage; id <= page.lastStage; id++)
        {
            // Points are numbered from 1 within the page, so stage 13 on a page starting at 11
            // uses "Stage3".
            UISprite point = GetChildComponent<UISprite>("Stage" + (id - page.firstStage + 1));
            // Stages up to FinishedStageId show as passed, the current one as current, and any
            // other as locked.
            point.spriteName = id <= activity.FinishedStageId ? "festival_stage_passed"
                : id == activity.currentStageId ? "festival_stage_current" : "festival_stage_locked";
            UIToolkits.FindComponent<UILabel>(point.transform, "Num").text = id.ToString();
        }
        m_progressTxt.text = activity.FinishedStageId + "/" + activity.LastStageId;
        if (activity.wonRewards != null)
        {
            UIUnlockItem reward = UIWindowManager.Singleton.GetUIWindow<UIUnlockItem>();
            reward.SetRewards(new GameRewards { Items = activity.wonRewards });
            // wonRewards is cleared before the pop-up opens, so the same rewards are not shown
            // again when the map is shown later.
            activity.wonRewards = null;
            LoginState.Instance.PopUpWindow(reward);
        }
        // Calling OnUpdate here fills the energy, time and play-button state before the first
        // frame.
        OnUpdate();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        FestivalEnergy energy = FestivalManager.Instance.CurrentActivity.energy;
        // RefreshEnergy runs before the counts are read, so any energy regained over time appears
        // at once.
        energy.RefreshEnergy();
        TimeSpan left = FestivalManager.Instance.GetActivityTime();
        m_timeTxt.text = UIFestivalPush.TimeLeftText(left);
        m_energyTxt.text = energy.EnergyCount + "/" + energy.maxEnergyCount;
        TimeSpan refill = energy.GetEnergyCountDown();
        // A countdown of TimeSpan.MinValue is shown as the "Full" text instead of a time.
        m_energyTimeTxt.text = refill == TimeSpan.MinValue ? Localization.Get("Full") : StringHelper.GetTimeCountDownString(refill);
        m_playBtn.isEnabled = energy.EnergyCount > 0 && left > TimeSpan.Zero;
    }

    private void OnPlay()
    {
        FestivalActivity activity = FestivalManager.Instance.CurrentActivity;
        FestivalManager.Instance.FirstEnterAnalytics();
        // The activity's stage for the current id is converted to an int and stored in
        // GlobalVars.CurStageNum before UIStageInfo pops up.
        GlobalVars.CurStageNum = Convert.ToInt32(activity.GetActivityStage(activity.currentStageId));
        LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIStageInfo>());
    }

    /// <summary>Buys one energy for the festival's energy price in coins; short of coins, the coin store opens.</summary>
    private void OnBuyEnergy()
    {
        FestivalEnergy energy = FestivalManager.Instance.CurrentActivity.energy;
        // At full energy the click does nothing, so no coins are spent.
        if (energy.EnergyCount >= energy.maxEnergyCount)
        {
            return;
        }
        if (PaymentManager.GetInstance().ConsumeCoins(energy.energyPrice))
        {
            energy.AddEnergy(1);
        }
        else
        {
            LoginState.Instance.PopUpStoreUI(UIStore.StoreTab.COIN);
        }
    }

    private void OnClose()
    {
        FestivalManager.Instance.isFestivalMode = false;
        FestivalManager.Instance.CloseFestivalMap();
    }
}
