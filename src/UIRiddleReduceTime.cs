/// <summary>
/// The pop-up that opens a riddle box at once for one coin per minute left.
/// </summary>
public class UIRiddleReduceTime : UIWindow
{
    private int m_price;

    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("ReduceBtn", OnReduce);
        AddChildComponentMouseClick("CloseBtn", Close);
    }

    public override void OnShow()
    {
        base.OnShow();
        int left = RiddleManager.Singleton.GetCountDownLeftTime();
        // The seconds left round up to whole minutes, so any part minute costs a full coin: 61 s
        // costs 2, 60 s costs 1, 0 s costs 0.
        m_price = (left + 59) / 60;
        GetChildComponent<UILabel>("TimeTxt").text = StringHelper.GetTimeCountDownString(left);
        GetChildComponent<UILabel>("PriceTxt").text = m_price.ToString();
    }

    private void OnReduce()
    {
        // m_price was fixed in OnShow. If the coins run short, the coin store opens and the box
        // timer is left as it is.
        if (!PaymentManager.GetInstance().ConsumeCoins(m_price))
        {
            LoginState.Instance.PopUpStoreUI(UIStore.StoreTab.COIN);
            return;
        }
        // The box is shortened by the time left as read now, not in OnShow, so it opens even if
        // seconds have passed since.
        RiddleManager.Singleton.ReduceCurrentBoxTime(RiddleManager.Singleton.GetCountDownLeftTime());
        Close();
        UIWindowManager.Singleton.GetUIWindow<UIRiddle>().Refresh();
    }

    private void Close()
    {
        LoginState.Instance.ClosePopUpWindow();
        // UIRiddle.Back runs on every close, whether the box was bought or the pop-up was
        // cancelled.
        UIRiddle.Back();
    }
}
