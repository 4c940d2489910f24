/// <summary>
/// The gift-bag offer window.
/// </summary>
public class UIGift : UIWindow
{
    /// <summary>Where the shown offer was popped; Home while the window is not out.</summary>
    public static GiftBagManager.PopPos popPos = GiftBagManager.PopPos.Home;
}
