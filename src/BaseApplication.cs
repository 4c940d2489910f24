using UnityEngine;

/// <summary>
/// The application's start object: it holds the current state and the screen size.
/// </summary>
public class BaseApplication : MonoBehaviour
{
    public static BaseApplication BaseSingleton;

    public State mCurGameState;

    public int Width
    {
        get { return Screen.width; }
    }

    public int Height
    {
        get { return Screen.height; }
    }

    /// <summary>Seconds played since the start.</summary>
    public float GetPlayTime()
    {
        return Time.realtimeSinceStartup;
    }

    /// <summary>Leaves the current state and enters the given one.</summary>
    public void ChangeState(State state)
    {
        if (mCurGameState != null)
        {
            mCurGameState.OnExit();
        }
        mCurGameState = state;
        state.OnEnter();
    }
}
