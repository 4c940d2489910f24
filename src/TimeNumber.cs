using UnityEngine;

/// <summary>
/// Shows a count-down in seconds as h:mm:ss in the UILabel on its object.
/// </summary>
public class TimeNumber : MonoBehaviour
{
    public void SetSecond(int seconds)
    {
        seconds = Mathf.Max(0, seconds);
        GetComponent<UILabel>().text = string.Format("{0}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }
}
