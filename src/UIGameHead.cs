using UnityEngine;

/// <summary>
/// The level's top bar: steps, score and stars.
/// </summary>
public class UIGameHead : UIWindow
{
    public Vector3[] GetStarsPosition()
    {
        throw new System.NotImplementedException();
    }

    public void OnChangeStep(int step)
    {
        throw new System.NotImplementedException();
    }
}
