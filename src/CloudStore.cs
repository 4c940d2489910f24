using System;
using System.Collections.Generic;

/// <summary>
/// The game's cloud calls: messages between players, friends and the server's notices.
/// </summary>
public class CloudStore
{
    public static CloudStore Instance;

    public List<CloudNotice> LocalNotice = new List<CloudNotice>();

    /// <summary>The logged-in user; the same object as CloudLoginManager's.</summary>
    public CloudUser CurrentUser
    {
        get { return CloudLoginManager.Instance.CurrentUser; }
    }

    public void UploadGameMessage(string toUserId, KiiMsgType type, Action onSuccess, Action onError, string msgData)
    {
        throw new System.NotImplementedException();
    }

    public void AgreeToBeFriend(string userId, string[] otherPlatformIds, Action onSuccess, Action onError)
    {
        throw new System.NotImplementedException();
    }
}
