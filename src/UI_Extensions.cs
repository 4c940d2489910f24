using UnityEngine;

/// <summary>
/// Shortcuts that the windows call on their objects.
/// </summary>
public static class UI_Extensions
{
    /// <summary>The T on the child at path (child names separated by "/").</summary>
    public static T FindChild<T>(this Transform trans, string path)
    {
        Transform child = trans.Find(path);
        if (child == null)
        {
            return default(T);
        }
        if (typeof(T) == typeof(Transform))
        {
            return (T)(object)child;
        }
        return child.GetComponent<T>();
    }

    public static T FindComponent<T>(this Transform trans, string name)
    {
        return UIToolkits.FindComponent<T>(trans, name);
    }

    public static T FindComponent<T>(this Transform trans)
    {
        return UIToolkits.FindComponent<T>(trans);
    }

    public static void LocalPositionX(this Transform trans, float x)
    {
        Vector3 pos = trans.localPosition;
        pos.x = x;
        trans.localPosition = pos;
    }

    public static void LocalPositionY(this Transform trans, float y)
    {
        Vector3 pos = trans.localPosition;
        pos.y = y;
        trans.localPosition = pos;
    }

    /// <summary>Makes callback the click of the object's button.</summary>
    public static void AddChildComponentMouseClick(this GameObject go, EventDelegate.Callback callback)
    {
        UIToolkits.AddChildComponentMouseClick(go, callback);
    }
}
