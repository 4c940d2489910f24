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
            SceneLayout.Load("UIHud", "HudLayout");
            new CookyHudManager();
        }
        HudManager.Instance.ShowMapItems();
        MapController.Instance.Show();
        if (login)
        {
            PopLoginWindows();
        }
        MapController.Instance.MoveToNewStage();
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

    public override void Update()
    {
        base.Update();
        MapController.Instance.Update();
        if (!MapUI.Instance.UpdateBlocker() && !MapController.Instance.IsMoving())
        {
            MapUI.Instance.CheckPopUpWindow(MapController.MoveFlow.MapController);
        }
    }

    /// <summary>Opens the list of challenges.</summary>
    public void PopChallengeListUI()
    {
        throw new System.NotImplementedException();
    }
}
