/// <summary>
/// The pop-up shown when a full piggy bank ran out of time and was emptied.
/// </summary>
public class UIPiggyClear : UIWindow
{
}
