/*
 * Shows the piggy bank status popup: a coin slider with zero, opening-threshold and maximum
 * markers, up to three reward slots, and a countdown while the bank is full. OnShow rebuilds the
 * view from PiggyManager, and OnUpdate refreshes the countdown every frame. The open button leads
 * to the break window once the bank can be opened and shows a message otherwise. In dev mode a
 * test input adds coins and re-runs OnShow.
 */
using UnityEngine;
using System.Collections.Generic;
using GameAnalyticsSDK.Wrapper;

public class UIPiggyInfo : UIWindow
{
	UIButton m_openBtn;
	UIButton m_closeBtn;
	UIButton m_helpBtn;
	UISprite[] m_itemGifts = new UISprite[3];
	/// <summary>
	/// Parallel arrays indexed by reward slot; the NotHave buttons are the placeholder marks shown
	/// over locked slots.
	/// </summary>
	UIButton[] m_itemMarks = new UIButton[3];
	UILabel[] m_itemCounts = new UILabel[3];
	UISlider m_coinSlider;
	UILabel m_zeroCoin;
	UILabel m_openCoin;
	UILabel m_maxCoin;

	UILabel m_title;
	UILabel m_desTop;
	UILabel m_desBottom;
	UILabel m_currCoin;
	UILabel m_countDown;
	UILabel m_price;
	Transform m_itemTips;

	public override void OnCreate ()
	{
		m_openBtn = GetChildComponent<UIButton> ("OpenBtn");
		AddChildComponentMouseClick ("OpenBtn", OnOpenClick);
		m_closeBtn = GetChildComponent<UIButton> ("CloseBtn");
		AddChildComponentMouseClick ("CloseBtn", delegate {
			LoginState.Instance.ClosePopUpWindow (true, false);
		});

		m_helpBtn = GetChildComponent<UIButton> ("HelpBtn");
		AddChildComponentMouseClick ("HelpBtn", delegate {
			LoginState.Instance.PopUpWindow (UIWindowManager.Singleton.GetUIWindow<UIPiggyRule> ());
			GA_Wrapper.AddDesignEvent("Piggy:Open_Function");
		});

		m_coinSlider = GetChildComponent<UISlider> ("CoinSlider");
		m_zeroCoin = GetChildComponent<UILabel> ("ZeroCoin");
		m_openCoin = GetChildComponent<UILabel> ("OpenCoin");
		m_maxCoin = GetChildComponent<UILabel> ("MaxCoin");
		m_title = GetChildComponent<UILabel> ("Title");
		m_desTop = GetChildComponent<UILabel> ("DesTop");
		m_desBottom = GetChildComponent<UILabel> ("DesBottom");
		m_countDown = GetChildComponent<UILabel> ("LabelCountDown");
		m_currCoin = GetChildComponent<UILabel> ("LabelCurrCoin");
		m_price = GetChildComponent<UILabel> ("OpenLabel");
		m_itemTips = GetChildComponent<Transform> ("ItemTip");
		m_itemTips.gameObject.SetActive (false);
		for (int i=0; i<3; i++) {
			Debug.Log ("GiftItem" + (i + 1));
			m_itemGifts [i] = GetChildComponent<UISprite> ("GiftItem" + (i + 1));
			m_itemMarks [i] = GetChildComponent<UIButton> ("NotHave" + (i + 1));
			m_itemCounts [i] = GetChildComponent<UILabel> ("LabelGiftCount" + (i + 1));
		}
		AddChildComponentMouseClick ("NotHave1", delegate {
			// Each mark reparents the single shared tip under its own gift sprite, 58 units above
			// it, before replaying the tip animation.
			m_itemTips.SetParent (m_itemGifts [0].transform, false);
			m_itemTips.localPosition = new Vector3 (0, 58, 0);
			ShowItemTips ();
		});
		AddChildComponentMouseClick ("NotHave2", delegate {
			m_itemTips.SetParent (m_itemGifts [1].transform, false);
			m_itemTips.localPosition = new Vector3 (0, 58, 0);
			ShowItemTips ();
		});
		AddChildComponentMouseClick ("NotHave3", delegate {
			m_itemTips.SetParent (m_itemGifts [2].transform, false);
			m_itemTips.localPosition = new Vector3 (0, 58, 0);
			ShowItemTips ();
		});
		AddChildComponentMouseClick ("TestBtn", delegate {
			PiggyManager.Instance.AddCoinToPiggy (System.Convert.ToInt32 (GetChildComponent<UIInput> ("TestInput").value));
			OnShow ();
		});

		// Only this skin sets a video id; other skins keep the empty string when RefreshView
		// queries the ads system.
		if (GameEnviroment.Instance.CurSkin == SkinName.JellyJam) {
			videoid = "piggy";
		}
	}

	void ShowItemTips ()
	{
		m_itemTips.gameObject.SetActive (true);
		m_itemTips.localScale = Vector3.zero;
		TweenScale ts = m_itemTips.GetComponent<TweenScale> ();
		// Clearing old handlers stops repeated taps from stacking several hide callbacks on the
		// same tween.
		ts.onFinished.Clear ();
		ts.direction = AnimationOrTween.Direction.Forward;
		ts.ResetToBeginning ();
		// The tip stays visible for 0.5s after its scale-up finishes, then hides.
		ts.AddOnFinished (delegate {
			Timer.AddDelayFunc (0.5f, delegate {
				m_itemTips.gameObject.SetActive (false);
			});
		});
		ts.PlayForward ();
	}

	void OnOpenClick ()
	{
		if (PiggyManager.Instance.IsCanOpen ()) {
			LoginState.Instance.PopUpWindow (UIWindowManager.Singleton.GetUIWindow<UIPiggyBreak> ());
		} else {
			UIMessageBox.Show (Localization.Get ("Piggy_Tip_2"), true);
		}
	}

	public static string videoid = string.Empty;


	public override void OnShow ()
	{
		if (GameEnviroment.Instance.OpenDevModeOnMobile) {
			GetChildComponent<UIInput> ("TestInput").gameObject.SetActive (true);
			GetChildComponent<UIButton> ("TestBtn").gameObject.SetActive (true);
		} else {
			GetChildComponent<UIInput> ("TestInput").gameObject.SetActive (false);
			GetChildComponent<UIButton> ("TestBtn").gameObject.SetActive (false);
		}
		RefreshView ();
		GA_Wrapper.AddDesignEvent("Piggy:window_emerge");
		UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:window_emerge");
	}

	void RefreshView ()
	{
		m_desBottom.text = Localization.Get ("Piggy_Tip_1");
		Transform container = GetChildComponent<Transform> ("Container");
		for (int i=0; i<3; i++) {
			// Slots beyond the manager's reward count are hidden; visible slots start with their
			// count hidden and the mark shown until the opened state below fills them.
			if (i < PiggyManager.Instance.GetRewardsCount ()) {
				m_itemGifts [i].gameObject.SetActive (true);
				m_itemCounts [i].gameObject.SetActive (false);
				m_itemMarks [i].gameObject.SetActive (true);
			} else {
				m_itemGifts [i].gameObject.SetActive (false);
			}
			// Shifts the container to centre fewer slots: 95 for one, 45 for two, 0 otherwise.
			switch (PiggyManager.Instance.GetRewardsCount()) {
			case 1:
				container.localPosition = new Vector3 (95, container.localPosition.y, 0);
				break;
			case 2:
				container.localPosition = new Vector3 (45, container.localPosition.y, 0);
				break;
			default:
				container.localPosition = new Vector3 (0, container.localPosition.y, 0);
				break;
			}
		}

		if (PiggyManager.Instance.IsCanOpen ()) {
			if (PiggyManager.Instance.IsPiggyFull ()) {
				m_desTop.text = Localization.Get ("Piggy_Tip_Full");
			} else {
				m_desTop.text = Localization.Get ("Piggy_Tip_CanOpen");
			}
			List<GameRewards.RewardValue> rewards = PiggyManager.Instance.GetPiggyRewards ().Items;
			// The first reward entry is dropped, and the remaining ones fill the three slots in
			// order.
			rewards.RemoveAt (0);
			for (int i=0; i<3; i++) {
				if (i < rewards.Count) {
					m_itemCounts [i].gameObject.SetActive (true);
					m_itemCounts [i].text = rewards [i].Value.ToString ();
					m_itemGifts [i].spriteName = rewards [i].ItemId.ToString ();
					m_itemMarks [i].gameObject.SetActive (false);
				} else {
					m_itemCounts [i].gameObject.SetActive (false);
					m_itemMarks [i].gameObject.SetActive (true);
				}
			}
		} else {
			// Before the bank can be opened, "XXX" in the tip is replaced by the minimum coin
			// count needed to open it.
			string desTop = Localization.Get ("Piggy_Tip_CantOpen").Replace ("XXX", PiggyManager.Instance.GetMinOpenCoin().ToString ());
			m_desTop.text = desTop;
		}
		m_coinSlider.value = PiggyManager.Instance.GetCoinSlider ();
		m_openCoin.text = PiggyManager.Instance.GetMinOpenCoin ().ToString ();
		// Places the threshold marker by linear interpolation between the zero and max labels. For
		// example, zero at x=-200, max at x=200 and a fraction of 0.25 give x=-100.
		float openCoinPosX = m_zeroCoin.transform.localPosition.x + (m_maxCoin.transform.localPosition.x - m_zeroCoin.transform.localPosition.x) * PiggyManager.Instance.GetCanOpenSlider ();
		m_openCoin.transform.localPosition = new Vector3 (openCoinPosX, m_openCoin.transform.localPosition.y, m_openCoin.transform.localPosition.z);
		m_maxCoin.text = PiggyManager.Instance.GetMaxCoin ().ToString ();
		m_currCoin.text = PiggyManager.Instance.CurrCoin.ToString ();
		// The countdown label is visible only while the bank is full, which matches the only case
		// where ShowPiggyCountDown writes to it.
		if (PiggyManager.Instance.IsPiggyFull ()) {
			m_countDown.gameObject.SetActive (true);
		} else {
			m_countDown.gameObject.SetActive (false);
		}
		if (PiggyManager.Instance.CurrType == PiggyType.Free) {
			if (PiggyManager.Instance.IsCanOpen ()) {
				if (GlobalVars.Ads.CanPlayVideo (videoid)) {
					m_price.text = Localization.Get ("Piggy_Open_Free");
				} else {
					m_price.text = Localization.Get ("Piggy_Open_Free");
				}
			} else {
				m_price.text = Localization.Get ("Piggy_Open_Free");
			}
		} else {
			m_price.text = Localization.Get ("Piggy_Purchase");
		}
	}

	public override void OnUpdate ()
	{
		ShowPiggyCountDown ();
		base.OnUpdate ();
	}

	void ShowPiggyCountDown ()
	{
		if (PiggyManager.Instance.IsPiggyFull ()) {
			System.TimeSpan timeSpan = PiggyManager.Instance.GetCountDown ();
			// Above two days only whole days are shown; otherwise total hours are shown as
			// hh:mm:ss. For example, 1 day 3h 5m 9s gives "27:05:09", and 2.5 days gives "2"
			// followed by the day text.
			if (timeSpan.TotalDays > 2) {
				m_countDown.text = ((int)timeSpan.TotalDays) + Localization.Get ("Piggy_Day");
			} else {
				m_countDown.text = (timeSpan.Days * 24 + timeSpan.Hours).ToString ("D2") + ":" + timeSpan.Minutes.ToString ("D2") + ":" + timeSpan.Seconds.ToString ("D2");
			}
		}
	}
}
