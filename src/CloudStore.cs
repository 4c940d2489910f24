using System;
using System.Collections.Generic;
using System.Linq;
using KiiCorp.Cloud.Storage;

/// <summary>
/// The game's cloud calls: messages between players, friends and the server's notices.
/// </summary>
public class CloudStore
{
    public static CloudStore Instance = new CloudStore();

    public List<CloudNotice> LocalNotice = new List<CloudNotice>();

    /// <summary>Reads the server's notices, one a record of the application bucket; a failed read leaves the list as it is.</summary>
    public void LoadNotice()
    {
        new CloudBucket("ServerNotice", BucketScope.Application).Query(null, (list, state) =>
        {
            if (state.ResponseSuccess)
            {
                LocalNotice = list.Select(p => new CloudNotice { Content = p["Content"].ToString() }).ToList();
            }
        });
    }

    /// <summary>The logged-in user; the same object as CloudLoginManager's.</summary>
    public CloudUser CurrentUser
    {
        get { return CloudLoginManager.Instance.CurrentUser; }
    }

    /// <summary>Puts a message from the current user into the inbox of toUserId.</summary>
    public void UploadGameMessage(string toUserId, KiiMsgType type, Action onSuccess, Action onError, string msgData)
    {
        CloudMessageData message = NewRecordOf<CloudMessageData>(toUserId);
        message.MsgType = type;
        message.MsgData = msgData;
        message.FromUserId = CurrentUser.User.ID;
        message.Save((data, state) => Answer(state, onSuccess, onError));
    }

    /// <summary>Makes userId and the current user friends: each gets a friend record of the other.</summary>
    public void AgreeToBeFriend(string userId, string[] otherPlatformIds, Action onSuccess, Action onError)
    {
        CloudFriendData mine = new CloudFriendData();
        mine.FriendUserId = userId;
        mine.SocialPlateformId = otherPlatformIds == null ? null : string.Join("&", otherPlatformIds);
        CloudFriendData theirs = NewRecordOf<CloudFriendData>(userId);
        theirs.FriendUserId = CurrentUser.User.ID;
        mine.Save((data, state) =>
        {
            if (state.ResponseSuccess)
            {
                theirs.Save((other, otherState) => Answer(otherState, onSuccess, onError));
            }
            else
            {
                Answer(state, onSuccess, onError);
            }
        });
    }

    /// <summary>A new record in another user's bucket.</summary>
    static T NewRecordOf<T>(string userId) where T : CloudObject, new()
    {
        return CloudObject.Wrap<T>(KiiUser.UserWithID(userId).Bucket(CloudUser.BucketName).NewKiiObject());
    }

    static void Answer(CloudResult state, Action onSuccess, Action onError)
    {
        Action next = state.ResponseSuccess ? onSuccess : onError;
        if (next != null)
        {
            next();
        }
    }
}
