using System.Linq;
using UnityEngine;

/// <summary>
/// The level's top bar: steps, score, stars, the colour targets still to collect and the time bomb.
/// </summary>
public class UIGameHead : UIWindow
{
    UILabel m_stepNum;
    UILabel m_stepChange;
    UILabel m_score;
    UILabel m_timeBomb;
    UISprite[] m_stars;

    public override UIWindowManager.Anchor GetDefaultAnchor()
    {
        return UIWindowManager.Anchor.Top;
    }

    public override void OnCreate()
    {
        base.OnCreate();
        m_stepNum = GetChildComponent<UILabel>("StepNum");
        m_stepChange = GetChildComponent<UILabel>("StepChange");
        m_score = GetChildComponent<UILabel>("Score");
        m_timeBomb = GetChildComponent<UILabel>("TimeBomb");
        m_stars = new[] { 1, 2, 3 }.Select(i => GetChildComponent<UISprite>("Star" + i)).ToArray();
    }

    public override void OnShow()
    {
        base.OnShow();
        OnChangeStep(0);
    }

    public Vector3[] GetStarsPosition()
    {
        return m_stars.Select(star => star.transform.position).ToArray();
    }

    /// <summary>Shows the level's state; step is the change of the steps just made (0 for none).</summary>
    public void OnChangeStep(int step)
    {
        StageData play = GameLogic.Singleton.PlayingStageData;
        m_stepNum.text = play.StepLimit.ToString();
        m_stepChange.text = step == 0 ? "" : step.ToString("+0;-0");
        m_score.text = GameLogic.Singleton.GetProgress().ToString();
        ShowStars(this, GameLogic.Singleton.GetStar());
        ShowTargets(this, GlobalVars.CurStageData.CollectColors,
            GlobalVars.CurStageData.CollectCount.Select((count, i) => count - play.CollectCount[i]).ToArray());
        m_timeBomb.gameObject.SetActive(GlobalVars.CurStageData.TimeBombStep > 0);
        m_timeBomb.text = play.TimeBombStep.ToString();
    }

    /// <summary>Lights a window's stars Star1..Star3 up to the count.</summary>
    public static void ShowStars(UIWindow window, int stars)
    {
        for (int i = 1; i <= 3; i++)
        {
            window.GetChildComponent<UISprite>("Star" + i).spriteName = i <= stars ? "StarOn" : "StarOff";
        }
    }

    /// <summary>Fills a window's target slots Target0..Target2 with the colour icons and counts.</summary>
    public static void ShowTargets(UIWindow window, TBlockColor[] colors, int[] counts)
    {
        for (int i = 0; i < 3; i++)
        {
            Transform slot = window.GetChildComponent<Transform>("Target" + i);
            slot.gameObject.SetActive(i < colors.Length);
            if (i < colors.Length)
            {
                UIToolkits.FindComponent<UISprite>(slot, "Icon").spriteName = GameUitil.CollectColorToIcon(colors[i], false);
                UIToolkits.FindComponent<UILabel>(slot, "Count").text = counts[i].ToString();
            }
        }
    }
}
