using UnityEngine;

/// <summary>
/// An icon that shows a sprite of any atlas, named "Atlas:Sprite", in the UISprite on its object.
/// </summary>
public class UniIcon : MonoBehaviour
{
    public void SetIcon(string name)
    {
        GetComponent<UISprite>().spriteName = name.Substring(name.IndexOf(':') + 1);
    }
}
