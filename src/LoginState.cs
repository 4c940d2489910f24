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

    /// <summary>Opens the list of challenges.</summary>
    public void PopChallengeListUI()
    {
        throw new System.NotImplementedException();
    }
}
