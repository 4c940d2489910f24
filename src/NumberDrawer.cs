using UnityEngine;

/// <summary>
/// Shows a number in the UILabel on its object, set at once or rolled up (or down) to it.
/// </summary>
public class NumberDrawer : MonoBehaviour
{
    int m_shown;
    int m_target;
    float m_rollTime;

    /// <summary>Rolls the shown number to value, in about step seconds.</summary>
    public void SetNumber(int value, float step)
    {
        m_target = value;
        m_rollTime = step;
    }

    public void SetNumberRapid(int value)
    {
        m_target = m_shown = value;
        Show();
    }

    void Update()
    {
        if (m_shown != m_target)
        {
            int diff = m_target - m_shown;
            int move = m_rollTime > 0f ? (int)(diff * Mathf.Clamp01(Time.deltaTime / m_rollTime)) : diff;
            m_shown += move != 0 ? move : (diff > 0 ? 1 : -1);
            Show();
        }
    }

    void Show()
    {
        GetComponent<UILabel>().text = m_shown.ToString();
    }
}
