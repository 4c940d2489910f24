using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A state of the game (the map, a level). It keeps the pop-up stack: a window popped up hides the one
/// under it, which comes back when it closes; a sub-window opens over the current pop-up and leaves it
/// out.
/// </summary>
public class State
{
    class PopUp
    {
        public UIWindow window;
        public bool sub;
    }

    List<PopUp> m_popUps = new List<PopUp>();

    public virtual void OnEnter()
    {
    }

    public virtual void OnExit()
    {
        ClosePopUpWindow(true, true);
    }

    /// <summary>Runs each frame while this is the current state.</summary>
    public virtual void Update()
    {
    }

    public void PopUpWindow(UIWindow window)
    {
        Push(window, false);
    }

    public void PopUpSubWindow(UIWindow window)
    {
        Push(window, true);
    }

    void Push(UIWindow window, bool sub)
    {
        m_popUps.RemoveAll(p => p.window == window);
        UIWindow top = GetPopUpWindow();
        if (!sub && top != null)
        {
            top.HideWindow();
        }
        m_popUps.Add(new PopUp { window = window, sub = sub });
        window.ShowWindow();
    }

    /// <summary>
    /// Opens the store on the given tab as a pop-up; with keepPrevious it opens over the current pop-up
    /// and leaves it out. A build with the store hidden says so instead.
    /// </summary>
    public void PopUpStoreUI(UIStore.StoreTab tab, bool keepPrevious = false)
    {
        if (GameEnviroment.Instance.HideStore == 1)
        {
            UIMessageBox.Show(Localization.Get("StoreHided"), true, null, "UIMessageTitle");
            return;
        }
        UIStore store = UIWindowManager.Singleton.GetUIWindow<UIStore>();
        store.Tab = tab;
        Push(store, keepPrevious);
    }

    /// <summary>The pop-up on top, or null.</summary>
    public UIWindow GetPopUpWindow()
    {
        return m_popUps.Count == 0 ? null : m_popUps[m_popUps.Count - 1].window;
    }

    /// <summary>Closes the top pop-up (or, with closeAll, every pop-up); the one under it comes back.</summary>
    public void ClosePopUpWindow(bool showPrevious = true, bool closeAll = false)
    {
        do
        {
            if (m_popUps.Count == 0)
            {
                return;
            }
            UIWindow top = m_popUps[m_popUps.Count - 1].window;
            m_popUps.RemoveAt(m_popUps.Count - 1);
            top.OnCloseWindow();
            top.HideWindow();
        }
        while (closeAll);
        UIWindow previous = GetPopUpWindow();
        if (showPrevious && previous != null && !previous.Visible)
        {
            previous.ShowWindow();
        }
    }

    /// <summary>Takes a window off the stack when it puts itself away; the one under it comes back.</summary>
    public void RemovePopUpWindow(UIWindow window)
    {
        bool wasTop = GetPopUpWindow() == window;
        if (m_popUps.RemoveAll(p => p.window == window) > 0 && wasTop)
        {
            UIWindow previous = GetPopUpWindow();
            if (previous != null && !previous.Visible)
            {
                previous.ShowWindow();
            }
        }
    }
}
