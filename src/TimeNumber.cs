using UnityEngine;

/// <summary>
/// A label that shows a count-down in seconds as a clock.
/// </summary>
public class TimeNumber : MonoBehaviour
{
    public void SetSecond(int seconds)
    {
        throw new System.NotImplementedException();
    }
}
