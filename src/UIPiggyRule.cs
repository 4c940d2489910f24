/*
 * Popup window whose only behaviour is a close button that dismisses it through the login-state
 * popup stack.
 */
using UnityEngine;

public class UIPiggyRule : UIWindow
{
	UIButton m_closeBtn;

	public override void OnCreate ()
	{
		base.OnCreate ();
		m_closeBtn = GetChildComponent<UIButton> ("CloseBtn");
		AddChildComponentMouseClick ("CloseBtn", delegate {
			LoginState.Instance.ClosePopUpWindow (true, false);
		});
	}
}
