using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lookups and click binding on the windows' objects.
/// </summary>
public static class UIToolkits
{
    /// <summary>
    /// The first descendant called name, searched depth first; failing that, Transform.Find, which on
    /// placeholder art makes the child.
    /// </summary>
    public static Transform FindChild(Transform parent, string name)
    {
        return parent == null ? null : FindDescendant(parent, name) ?? parent.Find(name);
    }

    static Transform FindDescendant(Transform parent, string name)
    {
        foreach (Transform child in parent)
        {
            if (child.name == name)
            {
                return child;
            }
            Transform found = FindDescendant(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static T FindComponent<T>(Transform parent, string name)
    {
        Transform child = FindChild(parent, name);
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

    /// <summary>The first T on parent or below it, hidden objects included.</summary>
    public static T FindComponent<T>(Transform parent)
    {
        return parent == null ? default(T) : parent.GetComponentInChildren<T>(true);
    }

    /// <summary>Adds every T on parent and below it to list.</summary>
    public static void FindComponents<T>(Transform parent, List<T> list)
    {
        if (parent != null)
        {
            list.AddRange(parent.GetComponentsInChildren<T>(true));
        }
    }

    /// <summary>Makes callback the click of the button on the child called name.</summary>
    public static bool AddChildComponentMouseClick(Transform parent, string name, EventDelegate.Callback callback)
    {
        UIButton button = FindComponent<UIButton>(parent, name);
        if (button == null)
        {
            return false;
        }
        EventDelegate.Set(button.onClick, callback);
        return true;
    }

    /// <summary>Makes callback the click of the object's own button.</summary>
    public static void AddChildComponentMouseClick(GameObject go, EventDelegate.Callback callback)
    {
        EventDelegate.Set(go.GetComponent<UIButton>().onClick, callback);
    }

    public static void SetActive(Component component, bool active)
    {
        if (component != null)
        {
            component.gameObject.SetActive(active);
        }
    }

    /// <summary>Where the object shows on the screen through camera.</summary>
    public static Vector2 GetUIObjectScreenPos(Transform trans, Camera camera)
    {
        if (trans == null)
        {
            return Vector2.zero;
        }
        return GetUIObjectScreenPos(trans.position, camera);
    }

    /// <summary>Where a world point shows on the screen through camera.</summary>
    public static Vector2 GetUIObjectScreenPos(Vector3 position, Camera camera)
    {
        return camera == null ? (Vector2)position : (Vector2)camera.WorldToScreenPoint(position);
    }
}
