using UnityEngine;

/// <summary>
/// The game's start component. Start creates the saved data's services, the managers and the window
/// manager, then enters the map state; Update runs each frame's work.
/// </summary>
public class Match3Application : BaseApplication
{
    public static Match3Application Singleton;

    void Awake()
    {
        Singleton = this;
        BaseSingleton = this;
    }

    void Start()
    {
        new UIWindowManager();
        new CountDownManager().Load();
        ChangeState(new LoginState());
    }

    void Update()
    {
        Timer.Update();
        mCurGameState.Update();
        CountDownManager.Instance.Update();
        UIWindowManager.Singleton.OnUpdate();
    }
}
