using System;
using System.Collections.Generic;
using KiiCorp.Cloud.Storage;

/// <summary>
/// The logged-in player on the cloud: the inbox and the saved data (the Kii user's custom fields).
/// </summary>
public class CloudUser
{
    /// <summary>The user bucket that holds the player's records and the messages sent to them.</summary>
    public const string BucketName = "GameData";

    public KiiUser User;

    public List<CloudMessageData> Messages = new List<CloudMessageData>();

    public CloudUser(KiiUser user)
    {
        User = user;
    }

    /// <summary>Reads the inbox into Messages; done runs when the answer is in.</summary>
    public void ReadMessages(Action done)
    {
        KiiQuery query = new KiiQuery(KiiClause.Equals("DataType", (int)KiiCloudDataType.GameMsg));
        new CloudBucket(BucketName, BucketScope.User).Query<CloudMessageData>(query, (list, state) =>
        {
            if (state.ResponseSuccess)
            {
                Messages = list;
            }
            if (done != null)
            {
                done();
            }
        });
    }

    /// <summary>Drops the player's saved fields, so that the next upload holds only what it writes.</summary>
    public void ClearCustomerData()
    {
        foreach (string key in User.Keys())
        {
            User.Remove(key);
        }
    }

    /// <summary>Wipes the player's data on the server; done runs when it is gone.</summary>
    public void Clear(Action done)
    {
        User.Delete((user, error) =>
        {
            if (error == null)
            {
                done();
            }
        });
    }
}
