// Stand-in for the NGUI kit's tweens, event delegates, localization and helpers. A tween runs over its
// duration with the frames, sets its value, and then calls onFinished.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AnimationOrTween
{
    public enum Direction
    {
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }
}

public class EventDelegate
{
    public delegate void Callback();

    readonly Callback m_callback;

    public EventDelegate(Callback call)
    {
        m_callback = call;
    }

    public void Execute()
    {
        m_callback?.Invoke();
    }

    public static void Set(List<EventDelegate> list, Callback callback)
    {
        list.Clear();
        list.Add(new EventDelegate(callback));
    }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToArray())
        {
            d.Execute();
        }
    }
}

/// <summary>
/// Every tween here plays once; NGUI's UITweener can also loop or ping-pong, as set by its style.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public float delay;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    float m_factor;
    float m_delayLeft;
    float m_amountPerDelta = 1f;

    public UITweener()
    {
        // Tweens of the art play only when the code plays them.
        m_enabled = false;
    }

    public AnimationOrTween.Direction direction
    {
        get { return m_amountPerDelta < 0 ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward; }
        set { m_amountPerDelta = Math.Abs(m_amountPerDelta) * (value == AnimationOrTween.Direction.Reverse ? -1 : 1); }
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    public void Play(bool forward)
    {
        m_amountPerDelta = Math.Abs(m_amountPerDelta) * (forward ? 1 : -1);
        m_delayLeft = delay;
        enabled = true;
    }

    public void ResetToBeginning()
    {
        m_factor = m_amountPerDelta < 0 ? 1f : 0f;
        m_delayLeft = delay;
        Sample(m_factor, false);
    }

    public void AddOnFinished(EventDelegate.Callback callback)
    {
        onFinished.Add(new EventDelegate(callback));
    }

    public void SetOnFinished(EventDelegate.Callback callback)
    {
        EventDelegate.Set(onFinished, callback);
    }

    public void Sample(float factor, bool isFinished)
    {
        OnUpdate(Mathf.Clamp01(factor), isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    void Update()
    {
        if (m_delayLeft > 0)
        {
            m_delayLeft -= Time.deltaTime;
            return;
        }
        // Tweens here always run on scaled time; NGUI's tweens ignore the time scale by default.
        float step = duration > 0 ? Time.deltaTime / duration : 1f;
        m_factor = Mathf.Clamp01(m_factor + step * Math.Sign(m_amountPerDelta));
        bool done = m_amountPerDelta > 0 ? m_factor >= 1f : m_factor <= 0f;
        Sample(m_factor, done);
        if (done)
        {
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }

    internal override Component CloneFor(GameObject owner)
    {
        UITweener copy = (UITweener)base.CloneFor(owner);
        copy.onFinished = new List<EventDelegate>(onFinished);
        return copy;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected internal override void OnBlankAdded()
    {
        from = to = transform.localPosition;
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localPosition = Vector3.LerpUnclamped(from, to, factor);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localScale = Vector3.LerpUnclamped(from, to, factor);
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        foreach (UIWidget w in gameObject.GetComponents<UIWidget>())
        {
            w.alpha = from + (to - from) * factor;
        }
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        foreach (UIWidget w in gameObject.GetComponents<UIWidget>())
        {
            w.color = Color.Lerp(from, to, factor);
        }
    }
}

/// <summary>The text table "Localization" in Resources, CSV lines KEY,English. A missing key comes back as the key.</summary>
public static class Localization
{
    static Dictionary<string, string> s_table;

    public static string Get(string key)
    {
        string value;
        return key != null && Table.TryGetValue(key, out value) ? value : key;
    }

    static Dictionary<string, string> Table
    {
        get
        {
            if (s_table == null)
            {
                s_table = new Dictionary<string, string>();
                TextAsset asset = Resources.Load<TextAsset>("Localization");
                if (asset != null)
                {
                    using (StringReader reader = new StringReader(asset.text))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            int comma = line.IndexOf(',');
                            if (comma > 0)
                            {
                                // Everything after the first comma becomes the value, so a line
                                // with more language columns keeps them all. NGUI splits the CSV
                                // into columns and uses the column of the selected language.
                                s_table[line.Substring(0, comma)] = Unquote(line.Substring(comma + 1)).Replace("\\n", "\n");
                            }
                        }
                    }
                }
            }
            return s_table;
        }
    }

    static string Unquote(string value)
    {
        if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
        {
            return value.Substring(1, value.Length - 2).Replace("\"\"", "\"");
        }
        return value;
    }
}

public static class NGUIMath
{
    public static Color HexToColor(uint value)
    {
        return new Color(((value >> 24) & 0xFF) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
    }
}
