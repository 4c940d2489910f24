/*
 * Abstract base for in-game states. It exposes one static current Instance and the GameArea
 * object. Subclasses supply the quit, retry, challenge and game-end popups and the return to the
 * map.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public abstract class GameState : State
{
    public static GameState Instance = null;
    public GameObject GameArea { get; protected set; }
    protected bool m_bGameLogicStarted = false;
    protected int m_waitLoadingCount = 0;

    public abstract void PopUpQuitGameUI(bool confirm = true);

    protected abstract void QuitChallenge(bool submitData = true);

    public abstract void QuitGame();

    public abstract void PopUpGameEndUI();

    public abstract void PopUpGameEndSpecialUI();

    public abstract void PopUpRetryUI(bool bShowReduceHeart);

    public abstract void PopUpChallengeStageUI(bool refresh = true);

    //Transfer function
    public abstract void BackToMap();
}
