/// <summary>
/// The window that opens (or buys) the piggy bank.
/// </summary>
public class UIPiggyBreak : UIWindow
{
}
