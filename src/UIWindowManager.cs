using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Makes and keeps the windows: one per name (a type's name by default), its object copied from the
/// prefab "UI/&lt;name&gt;" and named after it, OnCreate run at once. Visible windows get OnUpdate each
/// frame.
/// </summary>
public class UIWindowManager
{
    public enum Anchor
    {
        Center,
        Top,
        Bottom,
        Left,
        Right,
    }

    public static UIWindowManager Singleton;

    Dictionary<string, UIWindow> m_windows = new Dictionary<string, UIWindow>();
    Dictionary<UIWindow.WindowCamera, Camera> m_cameras = new Dictionary<UIWindow.WindowCamera, Camera>();

    public UIWindowManager()
    {
        Singleton = this;
    }

    /// <summary>The window of type T, made on first use.</summary>
    public T GetUIWindow<T>() where T : UIWindow, new()
    {
        return CreateWindow<T>();
    }

    public T CreateWindow<T>() where T : UIWindow, new()
    {
        return CreateWindow<T>(typeof(T).Name, Anchor.Center, false, true);
    }

    /// <summary>
    /// The window called name, as a T; with reuse an existing window of that name is given back.
    /// With show it comes out at once. Windows hang in one layer here, so the anchor places nothing.
    /// </summary>
    public T CreateWindow<T>(string name, Anchor anchor, bool show, bool reuse) where T : UIWindow, new()
    {
        UIWindow existing;
        if (reuse && m_windows.TryGetValue(name, out existing) && existing is T)
        {
            if (show)
            {
                existing.ShowWindow();
            }
            return (T)existing;
        }
        T window = new T();
        GameObject prefab = Resources.Load("UI/" + name) as GameObject;
        // The prefab's art is laid out once, before its first copy.
        if (!m_windows.ContainsKey(name))
        {
            SceneLayout.Load(prefab.transform, name);
        }
        window.mUIObject = UnityEngine.Object.Instantiate(prefab);
        window.mUIObject.name = name;
        window.mUIObject.SetActive(false);
        m_windows[name] = window;
        window.OnCreate();
        if (show)
        {
            window.ShowWindow();
        }
        return window;
    }

    public UIWindow CreateWindow(string name, Anchor anchor, bool show, bool reuse)
    {
        return CreateWindow<UIWindow>(name, anchor, show, reuse);
    }

    public bool IsVisible<T>() where T : UIWindow
    {
        return m_windows.Values.Any(w => w is T && w.Visible);
    }

    public Camera GetCamera(UIWindow.WindowCamera camera)
    {
        Camera cam;
        if (!m_cameras.TryGetValue(camera, out cam))
        {
            cam = GameObject.Find(camera.ToString()).GetComponent<Camera>();
            m_cameras[camera] = cam;
        }
        return cam;
    }

    /// <summary>Runs OnUpdate of each visible window.</summary>
    public void OnUpdate()
    {
        foreach (UIWindow window in m_windows.Values.ToList())
        {
            if (window.Visible)
            {
                try
                {
                    window.OnUpdate();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
