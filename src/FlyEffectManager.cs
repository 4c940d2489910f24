using System;
using UnityEngine;

/// <summary>
/// Sprites that fly along named curves across the screen, and named tween animations.
/// </summary>
public class FlyEffectManager
{
    public static FlyEffectManager Singleton;

    /// <summary>
    /// A sprite that flies from one screen point to another along the named curve, after delay;
    /// onArrive runs when it lands. Returns the flight's time in seconds.
    /// </summary>
    public float AddFlyEffect(EffectSprite type, string spriteName, string curveName, Vector3 from, Vector3 to, float flyTime = 0, float delay = 0, Action onArrive = null)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>Plays the named tween animation on target after delay; onEnd runs when it ends.</summary>
    public void AddTweenerAnim(string animName, Transform target, float delay, Action onEnd)
    {
        throw new System.NotImplementedException();
    }
}
