using UnityEngine;

/// <summary>
/// The map state: the game's state from the login to a level and again after it. Its first entry builds
/// the map and the HUD and asks for the login pop-ups; each frame it runs the map and shows the next
/// queued pop-up.
/// </summary>
public class LoginState : State
{
    public static LoginState Instance;

    public override void OnEnter()
    {
        base.OnEnter();
        Instance = this;
        GlobalVars.CurAppFlow = TAppFlow.Map;
        bool login = MapController.Instance == null;
        if (login)
        {
            MapUI.Create();
            new CookyMapController();
            SceneLayout.Load(GameObject.Find("UIHud").transform, "UIHud");
            new CookyHudManager();
        }
        HudManager.Instance.ShowMapItems();
        MapController.Instance.Show();
        if (login)
        {
            PopLoginWindows();
        }
        else
        {
            MapUI.Instance.ShowMapStory();
        }
        MapController.Instance.MoveToNewStage();
    }

    public override void OnExit()
    {
        base.OnExit();
        MapController.Instance.Hide();
    }

    /// <summary>The pop-ups that a login offers, queued on the map in their slots.</summary>
    void PopLoginWindows()
    {
        MapPopManager.PopNewVersion();
        MapPopManager.PopNewNotice();
        MapPopManager.PopDailyReward();
        MapPopManager.PopLuckyDraw();
        MapPopManager.PopStartChallenge();
        MapPopManager.PopNoticaions();
        if (ActivityManager.Singleton.IsSaleActive())
        {
            MapPopManager.SetPopWindowInMap(UIWindowManager.Singleton.GetUIWindow<UIActivity>(), 4);
        }
        PiggyManager.Instance.IsCanOpenPiggy();
        if (PiggyManager.Instance.isPiggyOpen && PiggyManager.Instance.IsCanOpen())
        {
            PiggyManager.Instance.PushPiggyMessage();
        }
        FestivalManager.Instance.LoginPush();
        CollectionManager.Instance.LoginPush();
    }

    /// <summary>
    /// The map's pop-ups after a normal stage (GlobalVars.CurStageNum): lost, the challenge notice; won, the
    /// rate prompt, and on the first win of the newest stage its reward, the challenge and riddle notices.
    /// </summary>
    public static void QueueStagePops(bool won)
    {
        if (!won)
        {
            MapPopManager.PopStartChallengeFromNormalGame();
            return;
        }
        MapUI.Instance.CheckRatePop(GlobalVars.CurStageNum);
        if (LocalUser.Current.NeedMoveHeadToNextStage > 0)
        {
            MapUI.Instance.CheckMapRewardPop(CapsConfig.GetLevelRewards(GlobalVars.CurStageNum));
            MapUI.Instance.CheckChallengeNoticePop();
            MapUI.Instance.CheckRiddleStagePop();
        }
    }

    public override void Update()
    {
        base.Update();
        MapController.Instance.Update();
        if (!MapUI.Instance.UpdateBlocker() && !MapController.Instance.IsMoving())
        {
            MapUI.Instance.CheckPopUpWindow(MapController.MoveFlow.MapController);
        }
    }

    /// <summary>Opens the list of challenges: this month's challenge stages, at the one to play next.</summary>
    public void PopChallengeListUI()
    {
        UIChallengeMap map = UIWindowManager.Singleton.GetUIWindow<UIChallengeMap>();
        PopUpWindow(map);
        map.Refresh(true);
        map.RefreshRank();
    }
}
