using UnityEngine;

/// <summary>
/// Camera effects: the blur behind pop-ups, drawn by the sprite of the scene object "CameraBlur"
/// ("BlurGame" over the whole game area, "BlurUI" over the UI only).
/// </summary>
public class CameraEffectManager
{
    const float FadeTime = 0.3f;

    public static CameraEffectManager Singleton;

    GameObject m_blur;

    public CameraEffectManager()
    {
        Singleton = this;
    }

    /// <summary>Blurs or clears the game area, at once or fading over FadeTime.</summary>
    public void BlurGameArea(bool blur, bool immediately, bool uiOnly)
    {
        m_blur = m_blur ?? GameObject.Find("CameraBlur");
        UISprite sprite = m_blur.GetComponent<UISprite>();
        sprite.spriteName = uiOnly ? "BlurUI" : "BlurGame";
        m_blur.SetActive(true);
        TweenAlpha fade = m_blur.GetComponent<TweenAlpha>();
        fade.from = sprite.alpha;
        fade.to = blur ? 1f : 0f;
        fade.duration = immediately ? 0f : FadeTime;
        fade.SetOnFinished(() => m_blur.SetActive(blur));
        fade.ResetToBeginning();
        fade.PlayForward();
    }

    /// <summary>Clears the blur at once.</summary>
    public void EndBlurRapid()
    {
        if (m_blur != null)
        {
            m_blur.GetComponent<TweenAlpha>().enabled = false;
            m_blur.GetComponent<UISprite>().alpha = 0f;
            m_blur.SetActive(false);
        }
    }
}
