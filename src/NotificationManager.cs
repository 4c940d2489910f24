using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Schedules the game's local notifications (saved in DB "Notifications", one "key|ticks|text" a
/// line) and pops the due ones on the map.
/// </summary>
public class NotificationManager
{
    public static NotificationManager Singleton;

    List<NotificationItem> m_items;

    public NotificationManager()
    {
        Singleton = this;
        m_items = DB.GetString("Notifications").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(line => line.Split(new[] { '|' }, 3))
            .Select(p => new NotificationItem { Key = p[0], Time = new DateTime(p[1].ToInt64()), Text = p[2] }).ToList();
    }

    /// <summary>Schedules the text of the localization key textKey for time, in place of any of the same key.</summary>
    public void AddNotification(string key, string textKey, DateTime time)
    {
        m_items.RemoveAll(i => i.Key == key);
        m_items.Add(new NotificationItem { Key = key, Text = Localization.Get(textKey), Time = time });
        Save();
    }

    /// <summary>Pops the first due notification, if any.</summary>
    public void PopNotification()
    {
        NotificationItem item = m_items.Where(i => i.Time <= GlobalVars.TimeNow).OrderBy(i => i.Time).FirstOrDefault();
        if (item != null)
        {
            DoPopNotification(item);
        }
    }

    /// <summary>Shows the notification; here it leaves the schedule.</summary>
    protected virtual void DoPopNotification(NotificationItem item)
    {
        m_items.Remove(item);
        Save();
    }

    void Save()
    {
        DB.SetString("Notifications", string.Join("\n", m_items.Select(i => i.Key + "|" + i.Time.Ticks + "|" + i.Text)));
    }
}
