/// <summary>
/// The pop-up shown when a full piggy bank ran out of time and was emptied.
/// </summary>
public class UIPiggyClear : UIWindow
{
    public override void OnCreate()
    {
        GetChildComponent<UILabel>("LabelDes").text = Localization.Get("Piggy_Clear");
        AddChildComponentMouseClick("OkBtn", delegate
        {
            PiggyManager.Instance.ClearPiggy();
            LoginState.Instance.ClosePopUpWindow(true, false);
        });
    }
}
