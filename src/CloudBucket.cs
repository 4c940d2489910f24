using System;
using System.Collections.Generic;

/// <summary>
/// A bucket of cloud records.
/// </summary>
public class CloudBucket
{
    public CloudBucket(string name, BucketScope scope)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>Lists the bucket's records that match query (all of them for null).</summary>
    public void Query(string query, Action<List<CloudObject>, CloudResult> callback)
    {
        throw new System.NotImplementedException();
    }
}
