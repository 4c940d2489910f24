using UnityEngine;

/// <summary>
/// The map state: the game's state from the login to a level and again after it.
/// </summary>
public class LoginState : State
{
    public static LoginState Instance;

    public override void OnEnter()
    {
        base.OnEnter();
        Instance = this;
    }
}
