/// <summary>
/// This build's switches, as field defaults: the skin, the feature switches, analytics and the test
/// and developer switches. The version fields are set per skin by CustomConfig.InitVersionCode.
/// </summary>
public class GameEnviroment
{
    public static GameEnviroment Instance = new GameEnviroment();

    public SkinName CurSkin = SkinName.ComeOnCooky;
    public Channel EditorChannel = Channel.GooglePlay;
    public Language CurLanguage = Language.English;

    public int clientVersionNumber;
    public string VersionString = "";
    public string GAVersion = "";

    public bool EnableGA = true;
    /// <summary>1 hides the store.</summary>
    public int HideStore = 0;
    public bool OffLineMode = false;
    public bool useMiniMap = true;

    public bool OpenSubscribe = true;
    public bool OpenGift = true;
    public bool OpenPiggy = true;
    public bool OpenHalloween = true;
    public bool OpenChristmas = true;
    public bool OpenCollection = true;
    public bool OpenChasing = true;
    public bool UseChallenge = true;
    public bool EnableRiddleStage = true;

    public string Currency = "USD";
    /// <summary>Total spent, in dollars, from which ads are removed.</summary>
    public float PurchaseRemoveAds = 10f;
    public bool PurchaseExtraHeart = true;
    public bool ABTestIncreaseIAP = true;
    public string RateUrl = "market://details";

    public bool TestAD = false;
    public bool DisableRewardedVideoIntervalControll = false;
    public bool OpenDevModeOnMobile = false;
}
