using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Short notices shown over the game one after another, in the label "NoticeTxt" of the scene object
/// "UIInGameNotice".
/// </summary>
public class InGameNoticeManager
{
    const float DefaultTime = 2f;

    public static InGameNoticeManager Instance;

    Queue<KeyValuePair<string, float>> m_notices = new Queue<KeyValuePair<string, float>>();
    GameObject m_board;

    public InGameNoticeManager()
    {
        Instance = this;
    }

    /// <summary>Shows text for time seconds (2 when 0), after the notices before it.</summary>
    public void AddNotice(string text, float time = 0f)
    {
        m_notices.Enqueue(new KeyValuePair<string, float>(text, time > 0f ? time : DefaultTime));
        if (m_notices.Count == 1)
        {
            ShowNext();
        }
    }

    /// <summary>The notice that collection pieces were gathered.</summary>
    public void AddCollect()
    {
        AddNotice(Localization.Get("NoticeCollect"));
    }

    void ShowNext()
    {
        m_board = m_board ?? GameObject.Find("UIInGameNotice");
        KeyValuePair<string, float> notice = m_notices.Peek();
        UIToolkits.FindComponent<UILabel>(m_board.transform, "NoticeTxt").text = notice.Key;
        m_board.SetActive(true);
        Timer.AddDelayFunc(notice.Value, () =>
        {
            m_notices.Dequeue();
            m_board.SetActive(false);
            if (m_notices.Count > 0)
            {
                ShowNext();
            }
        });
    }
}
