using static TestGame;
using UnityEngine;

/// <summary>What the event tests share: a player's start, the login pop-ups and a played stage.</summary>
public static class EventsGame
{
    /// <summary>Starts a player whose newest stage is that one, with more saved keys (",\"Key\":value").</summary>
    public static void Start(int stage, string more = "")
    {
        string dir = TestGame.NewDir();
        TestGame.Save(dir, TestGame.Keys(stage, more));
        TestGame.Start(dir);
    }


    /// <summary>Closes the login pop-ups that come before T until T comes; false when it does not.</summary>
    public static bool Reach<T>() where T : UIWindow
    {
        for (int i = 0; i < 20 && !Visible<T>(); i++)
        {
            LoginState.Instance.ClosePopUpWindow(false);
            TestGame.Run("wait 0.1");
        }
        return Visible<T>();
    }

    public static void ClearPopUps()
    {
        for (int i = 0; i < 20 && (MapPopManager.HasMapPopWindow() || LoginState.Instance.GetPopUpWindow() != null); i++)
        {
            LoginState.Instance.ClosePopUpWindow(false, true);
            TestGame.Run("wait 0.1");
        }
    }

    /// <summary>Plays the stage from the map on a seeded board until it ends, then leaves it; true when won.</summary>
    public static bool Play(int stage)
    {
        ClearPopUps();
        Random.InitState(7);
        TestGame.Run("tap Map3D/Stage" + stage, "tap UIStageInfo/PlayBtn");
        for (int i = 0; i < 40 && !Visible<UIRetry>() && !Visible<UIGameEnd>(); i++)
        {
            TestGame.Run("tap Board", "wait 0.2");
        }
        bool won = Visible<UIRetry>();
        TestGame.Run(won ? "tap UIRetry/NextBtn" : "tap UIGameEnd/GiveUpBtn", "wait 3");
        return won;
    }
}
