/*
 * Plays the end-of-level piggy bank animation on the game camera, then hands off to the retry or
 * reward popup. OnShow picks one of two boards: a "new piggy" board when the manager flags that
 * this level unlocked one, or the coin board, where stars fly from the game head into the pig. The
 * coin path runs as a chain of timed callbacks. The pig slides in, the stars fly and coins are
 * credited, the counter updates, the pig slides out, and OnEffectEnd hides the head. Half a second
 * later PopUpRetryUI opens the next window. currStarCount is shared across the per-star fly
 * callbacks so each one shows a running total.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPiggyEffect : UIWindow
{
	UIButton m_getNewBtn;
	UILabel m_getNewLable;
	UILabel m_currCoin;
	UILabel m_addCoin;
	/// <summary>
	/// Index 0 is the coin board and index 1 is the new-piggy board; SetBoardState relies on this
	/// order.
	/// </summary>
	GameObject[] m_stateBoards = new GameObject[2];
	Transform m_coinTo;
	TweenAlpha tweenMask;
	TweenPosition tweenPig;

	int m_starCount;
	int currStarCount;

	public override UIWindow.WindowCamera GetDefaultCamera ()
	{
		return WindowCamera.GameCamera;
	}

	public override void OnCreate ()
	{
		m_stateBoards [0] = GetChildComponent<Transform> ("AddCoinBoard").gameObject;
		m_stateBoards [1] = GetChildComponent<Transform> ("GetNewBoard").gameObject;
		m_getNewBtn = GetChildComponent<UIButton> ("GetNewBtn");
		AddChildComponentMouseClick ("GetNewBtn", delegate() {
			PopUpRetryUI ();
		});
		m_coinTo = GetChildComponent<Transform> ("CoinTo");
		m_getNewLable = GetChildComponent<UILabel> ("GetNewLable");
		m_currCoin = GetChildComponent<UILabel> ("CurrCoin");
		m_addCoin = GetChildComponent<UILabel> ("AddCoin");
		tweenMask = GetChildComponent<TweenAlpha> ("Mask");
		// The slide-in and slide-out tween lives on the coin board, so it only moves that board.
		tweenPig = m_stateBoards [0].GetComponent<TweenPosition> ();
	}

	public override void OnShow ()
	{
		m_addCoin.gameObject.SetActive (false);
		if (PiggyManager.Instance.ThisLevelCanOpen) {
			SetMask (false);
			SetBoardState (1);
			// The flag is consumed here, so the next showing takes the coin path unless the
			// manager sets it again.
			PiggyManager.Instance.ThisLevelCanOpen = false;
			switch (PiggyManager.Instance.CurrType) {
			case PiggyType.Level1:
				m_getNewLable.text = Localization.Get ("Piggy_Tip_GetNew1");
				break;
			case PiggyType.Level2:
				m_getNewLable.text = Localization.Get ("Piggy_Tip_GetNew2");
				break;
			case PiggyType.Level3:
				m_getNewLable.text = Localization.Get ("Piggy_Tip_GetNew3");
				break;
			// Any other piggy type leaves the label with whatever text it last had.
			default:
				break;
			}
		} else {
			SetMask (true);
			SetBoardState (0);
			// The counter jumps straight to the current total; the animated count to the new total
			// comes later, in PlayStarsEffect.
			m_currCoin.GetComponent<NumberDrawer> ().SetNumberRapid (PiggyManager.Instance.CurrCoin);
			m_starCount = 0;
			// Scans thresholds from the highest down and keeps the first one reached. For example,
			// with StarScore {1000, 2000, 3000} and progress 2500, i=2 fails and i=1 passes,
			// giving 2 stars. Progress below every threshold leaves 0.
			for (int i=2; i>=0; i--) {
				if (GameLogic.Singleton.GetProgress () >= GlobalVars.CurStageData.StarScore [i]) {
					m_starCount = i + 1;
					break;
				}
			}
			if (!PiggyManager.Instance.IsPiggyFull ()) {
				PlayStarsEffect (m_starCount, OnEffectEnd);
			} else {
				// A full piggy resets the finished-level counter before the full-bank effect
				// plays, and no coins are added.
				PiggyManager.Instance.FinishLevelTimes = 0;
				PlayStarsFullEffect (m_starCount, OnEffectEnd);
			}
		}
	}

	void SetMask (bool isActive)
	{
		tweenMask.gameObject.SetActive (isActive);
		if (isActive) {
			// Rewinding first lets the fade replay on every show rather than only the first.
			tweenMask.ResetToBeginning ();
			tweenMask.PlayForward ();
		}
	}

	void OnEffectEnd ()
	{
		UIWindowManager.Singleton.GetUIWindow<UIGameHead> ().HideWindow (true);

		// The retry popup opens half a second after the head is hidden.
		Timer.AddDelayFunc (0.5f, PopUpRetryUI);
	}

	public void PopUpRetryUI ()
	{	
		// Only stages found in the hard-stage config can lead to the devil rewards window.
		HardStage stageInfo = CapsConfig.GetHardStage(GlobalVars.CurStageNum);
		
		if(stageInfo != null)
		{
			// Devil rewards open only when this is the newest available stage, it is not yet
			// recorded as finished, and this run finished with no fail reason; every other case
			// opens UIRetry.
			if(LocalUser.Current.StageAvailableCount == GlobalVars.CurStageNum && LocalUser.Current.FinishedStageCount < GlobalVars.CurStageNum && GameLogic.Singleton.IsStageFinish() && GameLogic.Singleton.GetFailReason() == TGameFailReason.None)
			{
				GameState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIDevilRewards>());
			}
			else
			{
				GameState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIRetry>());
			}
		}
		else
		{
			GameState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIRetry>());
		}
	}

	void SetBoardState (int index)
	{
		// An index outside 0..1 hides both boards.
		for (int i =0; i<m_stateBoards.Length; i++) {
			if (i == index) {
				m_stateBoards [i].SetActive (true);
			} else {
				m_stateBoards [i].SetActive (false);
			}
		}
	}

	/// <summary>
	/// Timeline from the call: at 0s the pig slides in from x=-600; at 1s the stars fly, staggered
	/// 0.4s each; at 4s the counter animates; at 5s the pig slides out to x=600 and onFinish runs.
	/// </summary>
	void PlayStarsEffect (int stars, System.Action onFinish)
	{
		UIWindowManager.Singleton.GetUIWindow<UIGameHead> ().ShowWindow ();
		// Resets the running total that the per-star callbacks below increment as each star lands.
		currStarCount = 0;
		tweenPig.from = new Vector3 (-600, 0, 0);
		tweenPig.to = Vector3.zero;
		tweenPig.ResetToBeginning ();
		tweenPig.PlayForward ();
		Timer.AddDelayFunc (1f, delegate {
			Vector3[] starPos = UIWindowManager.Singleton.GetUIWindow<UIGameHead> ().GetStarsPosition ();
			Vector2 startPos = Vector3.zero;
			Vector2 endPos = UIToolkits.GetUIObjectScreenPos (m_coinTo, CurCamera);
			for (int i=0; i<stars; i++) {
				startPos = UIToolkits.GetUIObjectScreenPos (starPos [i], CurCamera);
				// Fullness is checked again for each star after the previous star's coin was
				// added. If the bank fills partway through, the remaining stars play the full-bank
				// burst instead of adding coins.
				if (PiggyManager.Instance.IsPiggyFull ()) {
					FlyEffectManager.Singleton.AddFlyEffect (EffectSprite.UISingleSpriteOnUI, "slot-star-star-big", "ItemToPiggy", startPos, endPos, 0, i * 0.4f, delegate {
						CoinFullEffect ();
					});
				} else {
					FlyEffectManager.Singleton.AddFlyEffect (EffectSprite.UISingleSpriteOnUI, "slot-star-star-big", "ItemToPiggy", startPos, endPos, 0, i * 0.4f, delegate {
						currStarCount ++;
						m_addCoin.text = "+" + PiggyManager.Instance.GetStarsToCoin (currStarCount);
						PlayLabelEffect ();
					});
					// Coins are credited when each flight is scheduled, not when it lands, so the
					// manager's state is already final when the checks below run.
					PiggyManager.Instance.AddCoinToPiggy (1);
				}
			}

			// Reaching the opening threshold shows the unlocked reward items only once, guarded by
			// AlreadyMinCoin. Otherwise a full bank shows the rest and, for non-free types, queues
			// the push popup on the map.
			if (PiggyManager.Instance.IsCanOpen () && !PiggyManager.Instance.AlreadyMinCoin) {
				PlayItemEffect (false);
				PiggyManager.Instance.AlreadyMinCoin = true;
			} else if (PiggyManager.Instance.IsPiggyFull ()) {
				PlayItemEffect (true);
				if (PiggyManager.Instance.CurrType != PiggyType.Free) {
					PiggyManager.Instance.PushOnFull = true;
					MapPopManager.SetPopWindowInMap (UIWindowManager.Singleton.GetUIWindow<UIPiggyPush> (), 5);
				}
			}
		});
		Timer.AddDelayFunc (4f, delegate {
			m_currCoin.GetComponent<NumberDrawer> ().SetNumber (PiggyManager.Instance.CurrCoin, 0.1f);
		});
		Timer.AddDelayFunc (5f, delegate {
			tweenPig.from = Vector3.zero;
			tweenPig.to = new Vector3 (600, 0, 0);
			tweenPig.ResetToBeginning ();
			tweenPig.PlayForward ();
			if (onFinish != null) {
				onFinish ();
			}
		});
	}

	void PlayStarsFullEffect (int stars, System.Action onFinish)
	{
		UIWindowManager.Singleton.GetUIWindow<UIGameHead> ().ShowWindow ();
		tweenPig.from = new Vector3 (-600, 0, 0);
		tweenPig.to = Vector3.zero;
		tweenPig.ResetToBeginning ();
		tweenPig.PlayForward ();
		Timer.AddDelayFunc (1f, delegate {
			Vector3[] starPos = UIWindowManager.Singleton.GetUIWindow<UIGameHead> ().GetStarsPosition ();
			Vector2 startPos = Vector3.zero;
			Vector2 endPos = UIToolkits.GetUIObjectScreenPos (m_coinTo, CurCamera);
			for (int i=0; i<stars; i++) {
				startPos = UIToolkits.GetUIObjectScreenPos (starPos [i], CurCamera);
				FlyEffectManager.Singleton.AddFlyEffect (EffectSprite.UISingleSpriteOnUI, "slot-star-star-big", "ItemToPiggy", startPos, endPos, 0, i * 0.2f, delegate {
					CoinFullEffect ();
				});
			}
		});
		// On a full bank the label shows the "full" text instead of a coin count, and it pops at
		// 3s rather than on each star.
		m_addCoin.text = Localization.Get ("Piggy_CoinFull");
		Timer.AddDelayFunc (3f, delegate {
			PlayLabelEffect ();
		});
		Timer.AddDelayFunc (5f, delegate {
			tweenPig.from = Vector3.zero;
			tweenPig.to = new Vector3 (600, 0, 0);
			tweenPig.ResetToBeginning ();
			tweenPig.PlayForward ();
			if (onFinish != null) {
				onFinish ();
			}
		});
	}

	void CoinFullEffect ()
	{
		Vector2 startPos = UIToolkits.GetUIObjectScreenPos (m_coinTo, CurCamera);
		// Random.Range with ints excludes the upper bound, so the target is one of FullTo1 to
		// FullTo5.
		int targetNum = Random.Range (1, 6);
		Vector2 endPos = UIToolkits.GetUIObjectScreenPos (GetChildComponent<Transform> ("FullTo" + targetNum), CurCamera);
		FlyEffectManager.Singleton.AddFlyEffect (EffectSprite.UISingleSpriteOnUI, "slot-star-star-big", "PiggyCoinFull", startPos, endPos, 0.3f, 0, null);
	}

	void PlayItemEffect (bool isFull)
	{
		// When full, items already shown at the opening threshold are subtracted so only the extra
		// ones fly. For example, rewards {A:3} with can-open rewards {A:1} fly 2 A items.
		Dictionary<PurchasedItem, int> rewards = PiggyManager.Instance.GetRewardItem ();
		if (isFull) {
			Dictionary<PurchasedItem, int> canOpenRewards = PiggyManager.Instance.GetCanOpenRewardItem ();
			Dictionary<PurchasedItem, int> tempRead = new Dictionary<PurchasedItem, int> ();
			foreach (KeyValuePair<PurchasedItem, int> pairs in rewards) {
				if (canOpenRewards.ContainsKey (pairs.Key)) {
					tempRead.Add (pairs.Key, pairs.Value - canOpenRewards [pairs.Key]);
				} else {
					tempRead.Add (pairs.Key, pairs.Value);
				}
			}
			rewards = tempRead;
		}
		Vector2 startPos = Vector3.zero;
		Vector2 endPos = UIToolkits.GetUIObjectScreenPos (m_coinTo, CurCamera);
		foreach (KeyValuePair<PurchasedItem, int> pairs in rewards) {
			for (int i=0; i<pairs.Value; i++) {
				// Each item starts from a random anchor among ItemFrom1 to ItemFrom5, and the
				// delay staggers by 0.2s within each item type.
				int num = Random.Range (1, 6);
				startPos = UIToolkits.GetUIObjectScreenPos (GetChildComponent<Transform> ("ItemFrom" + num), CurCamera);
				FlyEffectManager.Singleton.AddFlyEffect (EffectSprite.UISingleSpriteOnUI, pairs.Key.ToString (), "ItemToPiggy", startPos, endPos, 0, i * 0.2f, null);
			}
		}
	}

	void PlayLabelEffect ()
	{
		m_addCoin.gameObject.SetActive (true);
		m_addCoin.GetComponent<TweenScale> ().PlayForward ();
		// The label scales up, then reverses 0.8s later.
		Timer.AddDelayFunc (0.8f, delegate {
			m_addCoin.GetComponent<TweenScale> ().PlayReverse ();
		});
	}
}
