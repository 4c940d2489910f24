using UnityEngine;

/// <summary>
/// An icon that shows a sprite of any atlas, named "Atlas:Sprite".
/// </summary>
public class UniIcon : MonoBehaviour
{
    public void SetIcon(string name)
    {
        throw new System.NotImplementedException();
    }
}
