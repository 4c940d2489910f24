/// <summary>
/// The achievements window.
/// </summary>
public class UIArchivement : UIWindow
{
}
