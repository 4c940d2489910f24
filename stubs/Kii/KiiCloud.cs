// Stand-in for the Kii Cloud SDK (the game's server): in-process, kept in one JSON file under
// persistentDataPath. Pseudo (anonymous device) users, user and application buckets, objects and
// queries. Application buckets are seeded from KiiSeed.json (stubs/Kii) when the file is first made.
// With no network every call fails, as it would on a phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace KiiCorp.Cloud.Storage
{
    public delegate void KiiUserCallback(KiiUser user, Exception exception);
    public delegate void KiiObjectCallback(KiiObject obj, Exception exception);
    public delegate void KiiQueryCallback<T>(KiiQueryResult<T> result, Exception exception);

    public class CloudException : Exception
    {
        public CloudException(int status, string message) : base(message)
        {
            Status = status;
        }

        public int Status { get; private set; }
    }

    /// <summary>The server's data: {"users": {id: {"token", "buckets": {name: [objects]}}}, "app": {name: [objects]}}.</summary>
    static class KiiServer
    {
        public const string FileName = "KiiCloud.json";
        static JObject s_root;
        static string s_path;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        public static JObject Root
        {
            get
            {
                if (s_root == null)
                {
                    s_path = FilePath;
                    if (File.Exists(s_path))
                    {
                        s_root = JObject.Parse(File.ReadAllText(s_path));
                    }
                    else
                    {
                        string seed = Path.Combine(AppContext.BaseDirectory, "KiiSeed.json");
                        s_root = new JObject { ["users"] = new JObject(), ["app"] = File.Exists(seed) ? JObject.Parse(File.ReadAllText(seed)) : new JObject() };
                        Save();
                    }
                }
                return s_root;
            }
        }

        public static void Save()
        {
            File.WriteAllText(s_path, s_root.ToString(Formatting.Indented));
        }

        public static JArray Bucket(string userId, string name)
        {
            JObject owner = userId == null ? (JObject)Root["app"] : User(userId);
            JObject buckets = userId == null ? owner : (JObject)(owner["buckets"] ?? (owner["buckets"] = new JObject()));
            return (JArray)(buckets[name] ?? (buckets[name] = new JArray()));
        }

        public static JObject User(string userId)
        {
            JObject users = (JObject)Root["users"];
            return (JObject)(users[userId] ?? (users[userId] = new JObject { ["buckets"] = new JObject() }));
        }

        /// <summary>Null when the call may go ahead; the error otherwise.</summary>
        public static CloudException Offline()
        {
            return Application.internetReachability == NetworkReachability.NotReachable ? new CloudException(0, "no network") : null;
        }
    }

    public class KiiUser
    {
        JObject m_fields;

        KiiUser(string id, string token)
        {
            ID = id;
            AccessToken = token;
        }

        public static KiiUser CurrentUser { get; private set; }
        public string ID { get; private set; }
        public string AccessToken { get; private set; }

        /// <summary>A new anonymous user for this device; it becomes the current user.</summary>
        public static void RegisterAsPseudoUser(KiiUserCallback callback)
        {
            // The callback runs before this call returns, as it does for every callback in this
            // stub; the Kii SDK's callback forms return first and answer once the server has
            // replied.
            CloudException error = KiiServer.Offline();
            if (error != null)
            {
                callback(null, error);
                return;
            }
            KiiUser user = new KiiUser(Guid.NewGuid().ToString("N").Substring(0, 12), Guid.NewGuid().ToString("N"));
            KiiServer.User(user.ID)["token"] = user.AccessToken;
            KiiServer.Save();
            CurrentUser = user;
            callback(user, null);
        }

        public static void LoginWithToken(string token, KiiUserCallback callback)
        {
            CloudException error = KiiServer.Offline();
            var found = ((JObject)KiiServer.Root["users"]).Properties().FirstOrDefault(p => (string)p.Value["token"] == token);
            if (error == null && found == null)
            {
                error = new CloudException(401, "invalid token");
            }
            if (error != null)
            {
                callback(null, error);
                return;
            }
            CurrentUser = new KiiUser(found.Name, token);
            callback(CurrentUser, null);
        }

        /// <summary>Another user, to write into their buckets.</summary>
        public static KiiUser UserWithID(string id)
        {
            return new KiiUser(id, null);
        }

        public KiiBucket Bucket(string name)
        {
            return new KiiBucket(ID, name);
        }

        /// <summary>The user's custom fields: read from the server on first use, sent by Update.</summary>
        JObject Fields
        {
            get { return m_fields ?? (m_fields = (JObject)(KiiServer.User(ID)["fields"] ?? new JObject()).DeepClone()); }
        }

        public object this[string key]
        {
            set
            {
                Fields[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
            }
        }

        public IEnumerable<string> Keys()
        {
            return Fields.Properties().Select(p => p.Name).ToList();
        }

        public void Remove(string key)
        {
            Fields.Remove(key);
        }

        /// <summary>Replaces the user's custom fields on the server with the ones held here.</summary>
        public void Update(KiiUserCallback callback)
        {
            CloudException error = KiiServer.Offline();
            if (error == null)
            {
                KiiServer.User(ID)["fields"] = Fields.DeepClone();
                KiiServer.Save();
            }
            callback?.Invoke(error == null ? this : null, error);
        }

        /// <summary>Deletes the user and everything in their buckets.</summary>
        public void Delete(KiiUserCallback callback)
        {
            CloudException error = KiiServer.Offline();
            if (error == null)
            {
                ((JObject)KiiServer.Root["users"]).Remove(ID);
                KiiServer.Save();
                if (CurrentUser != null && CurrentUser.ID == ID)
                {
                    CurrentUser = null;
                }
            }
            callback(error == null ? this : null, error);
        }
    }

    public static class Kii
    {
        /// <summary>An application-scope bucket.</summary>
        public static KiiBucket Bucket(string name)
        {
            return new KiiBucket(null, name);
        }
    }

    public class KiiBucket
    {
        readonly string m_userId;

        internal KiiBucket(string userId, string name)
        {
            m_userId = userId;
            Name = name;
        }

        public string Name { get; private set; }

        public KiiObject NewKiiObject()
        {
            return new KiiObject(m_userId, Name, new JObject());
        }

        /// <summary>The bucket's objects that match the query (all with a null query), oldest first.</summary>
        public void Query(KiiQuery query, KiiQueryCallback<KiiObject> callback)
        {
            CloudException error = KiiServer.Offline();
            if (error != null)
            {
                callback(null, error);
                return;
            }
            var result = new KiiQueryResult<KiiObject>();
            // All matching objects come back in one result here; Kii Cloud returns query results
            // in pages, with HasNext telling whether more remain to fetch.
            foreach (JObject data in KiiServer.Bucket(m_userId, Name).Cast<JObject>())
            {
                if (query == null || query.Matches(data))
                {
                    result.Add(new KiiObject(m_userId, Name, (JObject)data.DeepClone()));
                }
            }
            callback(result, null);
        }
    }

    public class KiiObject
    {
        readonly string m_userId;
        readonly string m_bucket;
        readonly JObject m_data;

        internal KiiObject(string userId, string bucket, JObject data)
        {
            m_userId = userId;
            m_bucket = bucket;
            m_data = data;
        }

        public string ID
        {
            get { return (string)m_data["_id"]; }
        }

        public object this[string key]
        {
            get
            {
                JToken v = m_data[key];
                return v is JValue jv ? jv.Value : v;
            }
            set
            {
                m_data[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
            }
        }

        public bool Has(string key)
        {
            return m_data[key] != null;
        }

        public void Remove(string key)
        {
            m_data.Remove(key);
        }

        public IEnumerable<string> Keys()
        {
            return m_data.Properties().Select(p => p.Name).Where(n => !n.StartsWith("_"));
        }

        public int GetInt(string key, int fallback = 0)
        {
            return m_data[key] == null ? fallback : m_data[key].Value<int>();
        }

        public long GetLong(string key, long fallback = 0)
        {
            return m_data[key] == null ? fallback : m_data[key].Value<long>();
        }

        public string GetString(string key, string fallback = null)
        {
            return m_data[key] == null ? fallback : m_data[key].ToString();
        }

        /// <summary>Creates the object on the server, or replaces its fields there.</summary>
        public void Save(KiiObjectCallback callback)
        {
            CloudException error = KiiServer.Offline();
            if (error == null)
            {
                JArray bucket = KiiServer.Bucket(m_userId, m_bucket);
                // _modified and _created hold .NET ticks here, where Kii Cloud keeps them as
                // milliseconds since the Unix epoch.
                m_data["_modified"] = DateTime.UtcNow.Ticks;
                if (ID == null)
                {
                    m_data["_id"] = Guid.NewGuid().ToString("N").Substring(0, 16);
                    m_data["_created"] = DateTime.UtcNow.Ticks;
                }
                else
                {
                    bucket.Where(o => (string)o["_id"] == ID).ToList().ForEach(o => o.Remove());
                }
                bucket.Add(m_data.DeepClone());
                KiiServer.Save();
            }
            callback?.Invoke(error == null ? this : null, error);
        }

        public void Delete(KiiObjectCallback callback)
        {
            CloudException error = KiiServer.Offline();
            if (error == null)
            {
                KiiServer.Bucket(m_userId, m_bucket).Where(o => (string)o["_id"] == ID).ToList().ForEach(o => o.Remove());
                KiiServer.Save();
            }
            callback?.Invoke(error == null ? this : null, error);
        }
    }

    public class KiiClause
    {
        readonly Func<JObject, bool> m_test;

        KiiClause(Func<JObject, bool> test)
        {
            m_test = test;
        }

        public static KiiClause Equals(string key, object value)
        {
            return new KiiClause(o => o[key] != null && JToken.DeepEquals(o[key], JToken.FromObject(value)));
        }

        internal bool Matches(JObject o)
        {
            return m_test(o);
        }
    }

    public class KiiQuery
    {
        readonly KiiClause m_clause;

        public KiiQuery(KiiClause clause)
        {
            m_clause = clause;
        }

        internal bool Matches(JObject o)
        {
            return m_clause == null || m_clause.Matches(o);
        }
    }

    public class KiiQueryResult<T> : List<T>
    {
    }
}
