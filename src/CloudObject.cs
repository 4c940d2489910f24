using System;
using System.Globalization;
using KiiCorp.Cloud.Storage;

/// <summary>
/// A record of the game's cloud: named values kept in a Kii object, saved to and deleted from its bucket.
/// </summary>
public class CloudObject
{
    KiiObject m_object;

    /// <summary>A new record in the logged-in user's bucket.</summary>
    public CloudObject()
    {
        m_object = KiiUser.CurrentUser.Bucket(CloudUser.BucketName).NewKiiObject();
    }

    /// <summary>A T over obj; the values that a new T sets go into obj where obj lacks them.</summary>
    public static T Wrap<T>(KiiObject obj) where T : CloudObject, new()
    {
        T record = new T();
        foreach (string key in record.m_object.Keys())
        {
            if (!obj.Has(key))
            {
                obj[key] = record.m_object[key];
            }
        }
        record.m_object = obj;
        return record;
    }

    /// <summary>The value of key; null when the record lacks it.</summary>
    public object this[string key]
    {
        get { return m_object[key]; }
        set { m_object[key] = value; }
    }

    public bool Has(string key)
    {
        return m_object.Has(key);
    }

    /// <summary>The value of key as a T; the default when the record lacks it.</summary>
    public T Get<T>(string key)
    {
        object value = m_object[key];
        return value == null ? default(T) : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
    }

    public void Save(Action<CloudObject, CloudResult> callback)
    {
        m_object.Save((obj, error) => callback(this, new CloudResult { ResponseSuccess = error == null }));
    }

    public void Delete(Action<CloudObject, CloudResult> callback)
    {
        m_object.Delete((obj, error) => callback(this, new CloudResult { ResponseSuccess = error == null }));
    }
}
