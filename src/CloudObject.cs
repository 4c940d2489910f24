using System;
using System.Collections.Generic;

/// <summary>
/// A record of the game's cloud: named values, saved to and deleted from its bucket.
/// </summary>
public class CloudObject
{
    Dictionary<string, object> m_values = new Dictionary<string, object>();

    public CloudObject()
    {
    }

    /// <summary>The value of key; null when the record lacks it.</summary>
    public object this[string key]
    {
        get { object value; return m_values.TryGetValue(key, out value) ? value : null; }
        set { m_values[key] = value; }
    }

    public bool Has(string key)
    {
        return m_values.ContainsKey(key);
    }

    /// <summary>The value of key as a T; the default when the record lacks it.</summary>
    public T Get<T>(string key)
    {
        object value;
        return m_values.TryGetValue(key, out value) ? (T)value : default(T);
    }

    public void Save(Action<CloudObject, CloudResult> callback)
    {
        throw new System.NotImplementedException();
    }

    public void Delete(Action<CloudObject, CloudResult> callback)
    {
        throw new System.NotImplementedException();
    }
}
