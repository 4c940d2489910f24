using UnityEngine;

/// <summary>
/// The game's start component. Start loads the tables and the saved player, creates the services, the
/// managers and the window manager, then enters the map state and logs in to the cloud; Update runs each
/// frame's work.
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
        CustomConfig.InitVersionCode();
        new ResourceManager();
        new CapsConfig();
        CustomConfig.Init(new ConfigOperator());
        CustomConfig.InitBuildConfig(new ConfigOperator());
        LocalUser.Current = new LocalUser();
        new CountDownManager().Load();
        GlobalVars.UseMusic = DB.GetInt("Music", 1) == 1;
        GlobalVars.UseSFX = DB.GetInt("SFX", 1) == 1;
        GlobalVars.HasComment = DB.GetInt("HasComment");
        GlobalVars.NeedPlayArearTip = DB.GetInt("NeedPlayArearTip");
        GlobalVars.ABTest = DB.GetInt("ABTest");
        AudioController.EnableMusic(GlobalVars.UseMusic);
        AudioController.Instance.DisableAudio = !GlobalVars.UseSFX;

        new ServerFlag();
        GlobalVars.Ads = new AdsManager();
        new GameUserItemManager();
        new ItemTimeLimitManager();
        new PetManager();
        new FlyEffectManager();
        new CameraEffectManager();
        new InGameNoticeManager();
        new TimeStageManager();
        new ArchivementManager();
        new CookyNotification();
        ChallengeManager.Load();
        PaymentManager.GetInstance().Init();
        new SubscribeManager();
        new MissionManager();
        new ActivityManager();
        new PiggyManager();
        new FestivalManager();
        new CollectionManager();
        new ChasingManager();
        new RiddleManager();
        new GiftBagManager();
        // The server's notices are read at login, before the map queues its login pop-ups; the gift offers once the
        // map is up, and again at each later login.
        new CloudLoginManager().OnLoginSuccess = CloudStore.Instance.LoadNotice;
        CloudLoginManager.Instance.RetryAutoLogin();
        ChangeState(new LoginState());
        CloudLoginManager.Instance.OnLoginSuccess += GiftBagManager.Instance.Init;
        if (CloudLoginManager.Instance.CurrLoginState == KiiLoginState.LoginSuccess)
        {
            GiftBagManager.Instance.Init();
        }
    }

    void Update()
    {
        Timer.Update();
        mCurGameState.Update();
        HudManager.Instance.Update();
        PaymentManager.GetInstance().Update();
        CountDownManager.Instance.Update();
        GiftBagManager.Instance.Update();
        UIWindowManager.Singleton.OnUpdate();
    }
}
