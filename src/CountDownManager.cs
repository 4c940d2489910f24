/*
 * Keeps named countdown timers that survive restarts by storing each timer's end time, measured on
 * one of three clocks: local time, UTC, or local time shifted by a saved server offset in seconds.
 * Load must run first; until it finishes, needInit makes queries return neutral values and
 * StartCountDown refuse. StartCountDown records an end time and persists every timer, Update
 * recomputes each remaining TimeSpan, and CountDown, GetCountDownStr and GetCountDownValue read
 * them back. Internally each timer is keyed by its name and clock type joined by an underscore.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class CountDownManager
{
    /// <summary>
    /// Selects which clock a timer measures against; the type name becomes part of the stored key.
    /// </summary>
    public enum CountDownType
    {
        Local=0,
        LocalUTC = 1,
        Server = 2,
    }

    public const string COUNT_DOWN_KKEY = "CountDownString";
    public static CountDownManager Instance;
    /// <summary>
    /// Seconds added to local time to obtain server time, loaded from DB by Load.
    /// </summary>
    private int m_ServerToLocalInterval;
    /// <summary>
    /// Remaining time per key, refreshed by Update, StartCountDown and Load; the readers return it
    /// as of the last refresh.
    /// </summary>
    private Dictionary<string, TimeSpan> m_countDownMap = new Dictionary<string, TimeSpan>();
    private Dictionary<string, DateTime> m_countDownEndTimeMap = new Dictionary<string, DateTime>();
    private Dictionary<string, CountDownType> m_countDownTypeMap = new Dictionary<string, CountDownType>();
    private bool needInit = true;
    /// <summary>
    /// A copy of the key set, so Update can loop over it while it writes into the dictionary.
    /// </summary>
    private List<string> keys = new List<string>();

    /// <summary>
    /// A second construction throws; Load is not called here and must be invoked separately.
    /// </summary>
    public CountDownManager()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            throw new Exception("重复的单例!");
        }
    }
    public  bool StartCountDown(string key, int intervalSecond,CountDownType type=CountDownType.Local)
    {
        // Underscores are banned because Load splits the stored key on "_" and expects exactly a
        // name followed by a type.
        if(key.Contains("_"))
        {
            throw new Exception("key can not use '_' !");
        }
        if(needInit )
        {
            return false;
        }
        key = key +"_"+ type.ToString();
        // Starting a timer that already exists replaces it instead of failing on a duplicate Add.
        m_countDownEndTimeMap.Remove(key);
        m_countDownMap.Remove(key);
        m_countDownTypeMap.Remove(key);
        DateTime startTime = DateTime.MinValue;
        if(type==CountDownType.Local)
        {
            startTime = GlobalVars.TimeNow;
        }
        else if(type==CountDownType.LocalUTC)
        {
            startTime = GlobalVars.TimeUtcNow;
        }
        else if(type==CountDownType.Server)
        {
            // Server time is local time plus the stored offset, e.g. an offset of 120 makes the
            // start point two minutes ahead of local now.
            startTime = GlobalVars.TimeNow.AddSeconds(m_ServerToLocalInterval);
        }

        m_countDownEndTimeMap.Add(key, startTime.AddSeconds(intervalSecond));
        m_countDownMap.Add(key, m_countDownEndTimeMap[key]- startTime);
        m_countDownTypeMap.Add(key, type);
        // The key snapshot is rebuilt after every change so Update sees the new timer.
        keys = m_countDownMap.Keys.ToList();
        Save();
        return true;
    }

    public  bool CountDown(string key, CountDownType type = CountDownType.Local)
    {
        if(needInit)
        {
            return false;
        }
        key = key + "_" + type;
        if (m_countDownMap.ContainsKey(key) && m_countDownEndTimeMap.ContainsKey(key))
        {
            if (m_countDownEndTimeMap.ContainsKey(key))
            {
                DateTime startTime = DateTime.MinValue;
                if (type == CountDownType.Local)
                {
                    startTime = GlobalVars.TimeNow;
                }
                else if (type == CountDownType.LocalUTC)
                {
                    startTime = GlobalVars.TimeUtcNow;
                }
                else if (type == CountDownType.Server)
                {
                    startTime = GlobalVars.TimeNow.AddSeconds(m_ServerToLocalInterval);
                }
                // True only while the end time is still ahead of the matching clock's now; unknown
                // keys and expired timers both give false.
                if((m_countDownEndTimeMap[key]- startTime).TotalSeconds>0)
                {
                    return  true;
                }
                return false;
            }
            return false;
        }
        return false;
    }


    public  string GetCountDownStr(string key, CountDownType type = CountDownType.Local)
    {
        if(needInit)
        {
            return "00:00:00";
        }
        key = key + "_" + type;
        if (m_countDownMap.ContainsKey(key))
        {
            // Days are folded into the hour field: 1 day 2 hours 5 minutes 9 seconds is shown as
            // "26:05:09".
            if(m_countDownMap[key].Days>0)
            {
                return string.Format("{0:00}:{1:00}:{2:00}", (m_countDownMap[key].Days*24+ m_countDownMap[key].Hours), m_countDownMap[key].Minutes, m_countDownMap[key].Seconds);
            }
            return string.Format("{0:00}:{1:00}:{2:00}", m_countDownMap[key].Hours, m_countDownMap[key].Minutes, m_countDownMap[key].Seconds);
        }
        return "00:00:00";
    }

    public  TimeSpan GetCountDownValue(string key, CountDownType type = CountDownType.Local)
    {
        if(needInit)
        {
            // TimeSpan.MinValue marks "not loaded or no such timer", distinct from a real
            // remaining time.
            return TimeSpan.MinValue;
        }
        key = key + "_" + type;
        if (m_countDownMap.ContainsKey(key))
        {
            return m_countDownMap[key];
        }
        return TimeSpan.MinValue;
    }

    private  void Save()
    {
        StringBuilder sb = new StringBuilder();
        foreach (var kv in m_countDownEndTimeMap)
        {
            if (sb.Length > 0)
            {
                sb.Append(",");
            }
            // Each entry is stored as "name_Type|ticks", with entries joined by commas; Load
            // parses this same format.
            sb.Append(kv.Key + "|" + kv.Value.Ticks);
        }
        DB.SetString(COUNT_DOWN_KKEY, sb.ToString());
    }

    public  void Load()
    {
        m_ServerToLocalInterval = DB.GetInt("ServerTimeToLocalInterval");
        if (DB.HasKey(COUNT_DOWN_KKEY))
        {
            m_countDownEndTimeMap.Clear();
            m_countDownMap.Clear();
            m_countDownTypeMap.Clear();
            // Queries are blocked while the maps are being rebuilt; entries with a missing part or
            // key type are skipped.
            needInit = true;
            string countDownString = DB.GetString(COUNT_DOWN_KKEY);
            string[] infos = countDownString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string item in infos)
            {
                string[] kv = item.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                if (kv.Length < 2)
                {
                    continue;
                }
                string[] realKey = kv[0].Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                if (realKey.Length < 2)
                {
                    continue;
                }
                string key = kv[0];
                m_countDownEndTimeMap.Add(key, new DateTime(kv[1].ToInt64()));

                // The second key part is the enum name written by StartCountDown, such as Local or
                // Server.
                CountDownType type = (CountDownType)Enum.Parse(typeof(CountDownType), realKey[1]);
                if(type==CountDownType.Local)
                {
                    m_countDownMap.Add(key, m_countDownEndTimeMap[key] - GlobalVars.TimeNow);
                }
                else if(type==CountDownType.LocalUTC)
                {
                    m_countDownMap.Add(key, m_countDownEndTimeMap[key] - GlobalVars.TimeUtcNow);
                }
                else if(type==CountDownType.Server)
                {
                    m_countDownMap.Add(key, m_countDownEndTimeMap[key] - GlobalVars.TimeNow.AddSeconds(m_ServerToLocalInterval));
                }
                m_countDownTypeMap.Add(key, type);
            }
            keys = m_countDownMap.Keys.ToList();
        }
        // Reached even when nothing was saved, so a first run still unlocks the manager with empty
        // maps.
        needInit = false;
    }

    public void Update()
    {
        if(!needInit)
        {
            // The remaining time is not clamped, so it goes negative after expiry; CountDown is
            // the check for whether a timer has run out.
            for (int i = 0; i < keys.Count; i++)
            {
                string key = keys[i];
                if (m_countDownTypeMap[key] == CountDownType.Local)
                {
                    m_countDownMap[key] = m_countDownEndTimeMap[key] - GlobalVars.TimeNow;
                }
                else if (m_countDownTypeMap[key] == CountDownType.LocalUTC)
                {
                    m_countDownMap[key] = m_countDownEndTimeMap[key] - GlobalVars.TimeUtcNow;
                }
                else if (m_countDownTypeMap[key] == CountDownType.Server)
                {
                    m_countDownMap[key] = m_countDownEndTimeMap[key] - GlobalVars.TimeNow.AddSeconds(m_ServerToLocalInterval);
                }
            }
        }
    }
}
