using UnityEngine;

/// <summary>
/// A label that shows a number, set at once or counted up to it.
/// </summary>
public class NumberDrawer : MonoBehaviour
{
    public void SetNumber(int value, float step)
    {
        throw new System.NotImplementedException();
    }

    public void SetNumberRapid(int value)
    {
        throw new System.NotImplementedException();
    }
}
