using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprites that fly across the screen (under the object "FlyEffects"), and named tween animations.
/// </summary>
public class FlyEffectManager
{
    const float DefaultFlyTime = 0.8f;
    const float AnimTime = 0.5f;

    /// <summary>The scale that each named animation ends at.</summary>
    readonly Dictionary<string, float> m_animScales = new Dictionary<string, float>
    {
        { "SubscribeGiftOpen", 1.3f },
        { "SubscribeGiftClose", 1f },
    };

    public static FlyEffectManager Singleton;

    GameObject m_root;

    public FlyEffectManager()
    {
        Singleton = this;
    }

    /// <summary>
    /// A sprite that flies from one screen point to another along the named curve (flyTime 0: the
    /// default time), after delay; onArrive runs when it lands. Returns the seconds until it lands.
    /// </summary>
    public float AddFlyEffect(EffectSprite type, string spriteName, string curveName, Vector3 from, Vector3 to, float flyTime = 0, float delay = 0, Action onArrive = null)
    {
        m_root = m_root ?? new GameObject("FlyEffects");
        GameObject fly = new GameObject(spriteName);
        fly.transform.SetParent(m_root.transform, false);
        fly.transform.localPosition = from;
        fly.AddComponent<UISprite>().spriteName = spriteName;
        TweenPosition tween = fly.AddComponent<TweenPosition>();
        tween.from = from;
        tween.to = to;
        tween.duration = flyTime > 0 ? flyTime : DefaultFlyTime;
        tween.delay = delay;
        tween.SetOnFinished(() =>
        {
            UnityEngine.Object.Destroy(fly);
            if (onArrive != null)
            {
                onArrive();
            }
        });
        tween.PlayForward();
        return delay + tween.duration;
    }

    /// <summary>Plays the named scale animation on target after delay; onEnd runs when it ends.</summary>
    public void AddTweenerAnim(string animName, Transform target, float delay, Action onEnd)
    {
        TweenScale tween = target.GetComponent<TweenScale>() ?? target.gameObject.AddComponent<TweenScale>();
        float scale;
        tween.from = target.localScale;
        tween.to = Vector3.one * (m_animScales.TryGetValue(animName, out scale) ? scale : 1f);
        tween.duration = AnimTime;
        tween.delay = delay;
        tween.SetOnFinished(() =>
        {
            if (onEnd != null)
            {
                onEnd();
            }
        });
        tween.ResetToBeginning();
        tween.PlayForward();
    }
}
