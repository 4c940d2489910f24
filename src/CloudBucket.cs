using System;
using System.Collections.Generic;
using System.Linq;
using KiiCorp.Cloud.Storage;

/// <summary>
/// A bucket of cloud records: the application's, or the logged-in user's.
/// </summary>
public class CloudBucket
{
    KiiBucket m_bucket;

    public CloudBucket(string name, BucketScope scope)
    {
        m_bucket = scope == BucketScope.Application ? Kii.Bucket(name) : KiiUser.CurrentUser.Bucket(name);
    }

    /// <summary>Lists the bucket's records that match query (all of them for null).</summary>
    public void Query(KiiQuery query, Action<List<CloudObject>, CloudResult> callback)
    {
        Query<CloudObject>(query, callback);
    }

    /// <summary>Lists the matching records as Ts; the list is null when the call failed.</summary>
    public void Query<T>(KiiQuery query, Action<List<T>, CloudResult> callback) where T : CloudObject, new()
    {
        m_bucket.Query(query, (result, error) =>
        {
            callback(error == null ? result.Select(CloudObject.Wrap<T>).ToList() : null, new CloudResult { ResponseSuccess = error == null });
        });
    }
}
