using System;
using UnityEngine;

/// <summary>
/// A screen or pop-up of the game. UIWindowManager makes one per type from its prefab and runs
/// OnCreate at once; ShowWindow and HideWindow switch its object and run OnShow and OnHide.
/// </summary>
public class UIWindow
{
    public enum WindowCamera
    {
        UICamera,
        GameCamera,
    }

    public GameObject mUIObject;
    public UIWindowStateEnum uiWindowState = UIWindowStateEnum.Hide;

    public bool Visible
    {
        get { return uiWindowState == UIWindowStateEnum.Show; }
    }

    /// <summary>The camera that draws this window.</summary>
    public Camera CurCamera
    {
        get { return UIWindowManager.Singleton.GetCamera(GetDefaultCamera()); }
    }

    public virtual WindowCamera GetDefaultCamera()
    {
        return WindowCamera.UICamera;
    }

    public virtual UIWindowManager.Anchor GetDefaultAnchor()
    {
        return UIWindowManager.Anchor.Center;
    }

    public virtual void OnCreate()
    {
    }

    public virtual void OnShow()
    {
    }

    public virtual void OnHide()
    {
    }

    public virtual void OnUpdate()
    {
    }

    public virtual void OnShowEffectPlayOver()
    {
    }

    public virtual void OnHideEffectPlayOver()
    {
    }

    /// <summary>Runs when the state closes this window as its pop-up.</summary>
    public virtual void OnCloseWindow()
    {
    }

    public void ShowWindow(Action onShown = null)
    {
        mUIObject.SetActive(true);
        uiWindowState = UIWindowStateEnum.Show;
        OnShow();
        OnShowEffectPlayOver();
        if (onShown != null)
        {
            onShown();
        }
    }

    /// <summary>Puts the window away; with clearTop it also leaves the current state's pop-up stack.</summary>
    public void HideWindow(bool clearTop = false)
    {
        if (clearTop && BaseApplication.BaseSingleton != null && BaseApplication.BaseSingleton.mCurGameState != null)
        {
            BaseApplication.BaseSingleton.mCurGameState.RemovePopUpWindow(this);
        }
        if (!Visible)
        {
            return;
        }
        uiWindowState = UIWindowStateEnum.Hide;
        mUIObject.SetActive(false);
        OnHide();
        OnHideEffectPlayOver();
    }

    /// <summary>A copy of original, as Object.Instantiate makes it.</summary>
    protected static T Instantiate<T>(T original) where T : UnityEngine.Object
    {
        return UnityEngine.Object.Instantiate(original);
    }

    public T GetChildComponent<T>(string name)
    {
        return UIToolkits.FindComponent<T>(mUIObject.transform, name);
    }

    public bool AddChildComponentMouseClick(string name, EventDelegate.Callback callback)
    {
        return UIToolkits.AddChildComponentMouseClick(mUIObject.transform, name, callback);
    }
}
