/*
 * Subscription pop-up: the close button closes the current pop-up through LoginState, and the
 * subscribe button starts a purchase through PaymentManager unless SubscribeManager reports an
 * existing subscription. OnShow labels the button as free when there is no subscription and no
 * "KEY_HAD_FREE_SUBSCRIBE" key, and re-arms the click guard.
 */
using System;
using UnityEngine;
public class UISubscribe : UIWindow
{
    public UISubscribe()
    {
    }

    public override void OnCreate()
    {
        base.OnCreate();
        this.buttonClose = this.GetChildComponent<UIButton>("CloseBtn");
        this.AddChildComponentMouseClick("CloseBtn", new EventDelegate.Callback(() =>
        {
            LoginState.Instance.ClosePopUpWindow(true, false);
        }));

        this.buttonSubscribe = this.GetChildComponent<UIButton>("SubscribeBtn");
        this.AddChildComponentMouseClick("SubscribeBtn", new EventDelegate.Callback(this.OnClickSubscribe));
        this.labelSubscribe = this.GetChildComponent<UILabel>("SubscribeBtnLabel");

		this.buttonRestore = this.GetChildComponent<UIButton>("ReStoreBtn");
		// Shows a message instead of restoring when a subscription already exists. The button is
		// hidden at the end of OnCreate.
		this.AddChildComponentMouseClick("ReStoreBtn", new EventDelegate.Callback(() =>
			{
				Debug.Log("Restore");
				if (SubscribeManager.Instance.HadSubscribe)
				{
					UIMessageBox.Show("Already Subscribe", true, null, "UIMessageTitle");
					return;
				}
				PaymentManager.GetInstance().Restore();
			}));
        this.labelIOSInfo = this.GetChildComponent<UILabel>("LabelIOSInfo");

        if (this.buttonRestore!=null)
        {
            this.buttonRestore.gameObject.SetActive(false);
        }
    }

    public override void OnShow()
    {
        base.OnShow();
        // Re-arms the one-shot guard. Each showing accepts one subscribe click, and later taps do
        // nothing until the window is shown again, even when that click only produced the "Already
        // Subscribe" message.
        this.clickSubscribe = false;
        if (!SubscribeManager.Instance.HadSubscribe && !DB.HasKey("KEY_HAD_FREE_SUBSCRIBE"))
        {
            this.labelSubscribe.text = Localization.Get("Subscribe_Free");
            if (this.labelIOSInfo != null)
            {
                this.labelIOSInfo.gameObject.SetActive(false);                
            }
        }
        else
        {
            if (this.labelIOSInfo != null)
            {
                this.labelIOSInfo.gameObject.SetActive(false);
            }
            this.labelSubscribe.text = Localization.Get("Subscribe");
        }
    }

    private void OnClickSubscribe()
    {
        if (!this.clickSubscribe)	
        {
            this.clickSubscribe = true;
            // In test mode, a still-valid subscription also counts as already subscribed.
            if (SubscribeManager.Instance.testModel && SubscribeManager.Instance.SubscribeValidity())
            {
                UIMessageBox.Show("Already Subscribe", true, null, "UIMessageTitle");
                return;
            }
            if (SubscribeManager.Instance.HadSubscribe)
            {
                UIMessageBox.Show("Already Subscribe", true, null, "UIMessageTitle");
                return;
            }
            // Passes 22 with SubscribeManager's OnSubscribeSuccess as the success callback. The
            // click is then logged to both GameAnalytics and Unity Analytics.
            PaymentManager.GetInstance().BuySubscribe(22, new Action(SubscribeManager.Instance.OnSubscribeSuccess), PurchaseMethod.None);
            GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Subscribe:click_free", null);
			UnityEngine.Analytics.AnalyticsEvent.Custom("Subscribe:click_free");
        }
    }
    
    private UIButton buttonSubscribe;
    private UIButton buttonClose;
    private UILabel labelSubscribe;
	private UIButton buttonRestore;
    private UILabel labelIOSInfo;

    private bool clickSubscribe;

}
