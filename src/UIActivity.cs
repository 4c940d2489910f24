/*
 * Sale-activity popup: Cancel only closes it, while OK closes it, marks this window as the cart
 * source and opens the coin tab of the store. Analytics design events are logged on show and on
 * OK.
 */
using UnityEngine;
using GameAnalyticsSDK;
using GameAnalyticsSDK.Wrapper;

public class UIActivity : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();

        AddChildComponentMouseClick("CancelBtn", delegate ()
        {
            LoginState.Instance.ClosePopUpWindow();
        });

        AddChildComponentMouseClick("OKBtn", delegate ()
        {
            LoginState.Instance.ClosePopUpWindow();
            // Set before the store opens, so the store is opened with this window as its cart
            // type.
            PaymentManager.GetInstance().CartType = "UIActivity";
            LoginState.Instance.PopUpStoreUI(UIStore.StoreTab.COIN);
            GA_Wrapper.AddDesignEvent("ShowSaleActivityClick");
        });
    }

    public override void OnShow()
    {
        base.OnShow();

        GA_Wrapper.AddDesignEvent("ShowSaleActivity");
    }
}
