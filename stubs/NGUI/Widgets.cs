// Stand-in for the NGUI kit's widgets, buttons and inputs. They hold their values; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    Color m_color = Color.white;

    public int width { get; set; } = 100;
    public int height { get; set; } = 100;

    public Color color
    {
        get { return m_color; }
        set { m_color = value; }
    }

    public float alpha
    {
        get { return m_color.a; }
        set { m_color.a = value; }
    }

    public virtual void MakePixelPerfect()
    {
    }
}

public class UILabel : UIWidget
{
    public string text { get; set; } = "";
}

public class UIBasicSprite : UIWidget
{
    public float fillAmount { get; set; } = 1f;
}

public class UISprite : UIBasicSprite
{
    public string spriteName { get; set; } = "";
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture { get; set; }
}

public class UIButtonColor : MonoBehaviour
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled,
    }

    public Color defaultColor { get; set; } = Color.white;
    public virtual void SetState(State state, bool instant)
    {
    }
}

public class UIButton : UIButtonColor
{
    public static UIButton current;
    bool m_touchable = true;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    string m_normalSprite = "";

    /// <summary>The sprite of the normal state; as in NGUI, setting it shows it on the button's sprite.</summary>
    public string normalSprite
    {
        get { return m_normalSprite; }
        set
        {
            m_normalSprite = value;
            UISprite sprite = GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.spriteName = value;
            }
        }
    }

    /// <summary>Whether a touch reaches the button; switching it also shows the disabled state.</summary>
    public bool isEnabled
    {
        get { return enabled && m_touchable; }
        set
        {
            m_touchable = value;
            SetState(value ? State.Normal : State.Disabled, true);
        }
    }

    internal override Component CloneFor(GameObject owner)
    {
        UIButton copy = (UIButton)base.CloneFor(owner);
        copy.onClick = new List<EventDelegate>(onClick);
        return copy;
    }
}

public class UISlider : MonoBehaviour
{
    public float value { get; set; }
}

public class UIInput : MonoBehaviour
{
    public string value { get; set; } = "";
}
