/*
 * Prompts the player about the piggy bank when it is raised on login or after the bank fills.
 * OnShow logs one analytics event for each raising flag that is set, then fills the labels. The
 * labels show either the open price, or the MIN and MAX coin range with an OK button. Closing, or
 * confirming while the bank cannot be opened, clears both flags and closes the popup; confirming
 * while it can be opened opens the break window.
 */
using UnityEngine;

public class UIPiggyPush : UIWindow
{
	UIButton buttonSure;
	UIButton buttonClose;

	UILabel labelCoin;
	UILabel labelDes;
	UILabel labelPrice;

	public override void OnCreate ()
	{
		buttonClose = this.GetChildComponent<UIButton> ("ButtonClose");
		UIToolkits.AddChildComponentMouseClick (buttonClose.gameObject, delegate {
			// Both flags are cleared so the popup is not raised again by either trigger.
			PiggyManager.Instance.PushOnFull = false;
			PiggyManager.Instance.PushOnLogin = false;
			LoginState.Instance.ClosePopUpWindow (true, false);
		});
		buttonSure = this.GetChildComponent<UIButton> ("ButtonSure");
		UIToolkits.AddChildComponentMouseClick (buttonSure.gameObject, OnClickSure);

		labelCoin = this.GetChildComponent<UILabel> ("LabelCoin");
		labelDes = this.GetChildComponent<UILabel> ("LabelDes");
		labelPrice = this.GetChildComponent<UILabel> ("LabelPrice");
    }

	void OnClickSure ()
	{
		if (PiggyManager.Instance.IsCanOpen ()) {
			LoginState.Instance.PopUpWindow (UIWindowManager.Singleton.GetUIWindow<UIPiggyBreak> ());
		} else {
			PiggyManager.Instance.PushOnFull = false;
			PiggyManager.Instance.PushOnLogin = false;
			LoginState.Instance.ClosePopUpWindow (true, false);
		}
	}

	public override void OnShow ()
	{
		if (PiggyManager.Instance.PushOnLogin) {
			GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent ("Piggy:Login_emerge");
			UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:Login_emerge");
		}

		if (PiggyManager.Instance.PushOnFull) {
			GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent ("Piggy:Main_emerge");
			UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:Main_emerge");
		}
		if (PiggyManager.Instance.IsCanOpen ()) {
			if (PiggyManager.Instance.IsPiggyFull ()) {
				labelCoin.text = Localization.Get ("Piggy_CoinFull");
				labelDes.text = Localization.Get ("Piggy_Push_2");
			} else {
				labelCoin.text = PiggyManager.Instance.CurrCoin.ToString ();
				labelDes.text = Localization.Get ("Piggy_Tip_CanOpen");
			}
			if (PiggyManager.Instance.CurrType == PiggyType.Free) {
				labelPrice.text = Localization.Get ("Piggy_Open_Free");
			} else {
				// Paid types show the price with a dollar prefix.
				labelPrice.text = "$"+ PiggyManager.Instance.GetPiggyPrice ();
			}
		} else {
			labelPrice.text = Localization.Get ("OK");
			string desTop = Localization.Get ("Piggy_Push_1");
			// Placeholders in the text are replaced by the minimum and maximum coin counts.
			desTop = desTop.Replace ("MIN", PiggyManager.Instance.GetMinOpenCoin ().ToString ());
			desTop = desTop.Replace ("MAX", PiggyManager.Instance.GetMaxCoin ().ToString ());
			labelDes.text = desTop;
			// The flags are cleared as soon as the not-yet-openable message is shown, so this
			// message appears only once per trigger.
			PiggyManager.Instance.PushOnFull = false;
			PiggyManager.Instance.PushOnLogin = false;

		}
	}
}
