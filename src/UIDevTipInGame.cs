/*
 * Shows six counters on the game camera, anchored to the top; each is the label under child
 * Collect1 to Collect6 and resets to "0" whenever the window shows.
 */
using UnityEngine;

public class UIDevTipInGame : UIWindow
{
    UILabel[] m_lbls = new UILabel[6];
    
    public override WindowCamera GetDefaultCamera()
    {
        return WindowCamera.GameCamera;
    }

    public override UIWindowManager.Anchor GetDefaultAnchor()
    {
        return UIWindowManager.Anchor.Top;
    }

    public override void OnCreate()
    {
        base.OnCreate();
        for (int i = 1; i <= 6; ++i)
        {
            var trans = GetChildComponent<Transform>("Collect" + i);
            // Slot i - 1 holds Collect i's label, so index 0 is Collect1.
            m_lbls[i - 1] = trans.FindComponent<UILabel>("Label");
        }
    }

    public override void OnShow()
    {
        base.OnShow();
        for (int i = 0; i < 6; ++i)
        {
            m_lbls[i].text = "0";
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }
}
