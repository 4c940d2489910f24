/*
 * Typed views over cloud records. Each CloudObject subclass stamps a DataType in its constructor
 * and maps its properties onto the generic slots "Value1", "Value2" and so on, so different kinds
 * of record share one field layout. CloudMessageData also acts on an inbox message: Read applies
 * or answers it by type, then deletes the record. CloudChallengeMonthData and CloudPaymentOrder
 * copy named fields out of a CloudObject they receive instead of subclassing it.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

public class CloudMessageData:CloudObject
{
    public CloudMessageData()
    {
        // DataType tells record kinds apart, since they reuse the same Value slots for different
        // meanings.
        this["DataType"] = (int)KiiCloudDataType.GameMsg;
    }

    /// <summary>
    /// Marks the message read, handles it by MsgType, then requests deletion of the cloud record
    /// for every type, without waiting for any reply upload. Heart gifts call onSuccess
    /// synchronously; replies set IsFinished and call onSuccess only in their upload callback. An
    /// unmatched type is just deleted, with no callback.
    /// </summary>
    public void Read(Action onSuccess = null,Action onError = null)
    {
        this.IsRead = true;
        // Both gift and ask-reply hearts grant one heart locally; nothing is sent back.
        if(this.MsgType == KiiMsgType.SendGiftHeart || this.MsgType == KiiMsgType.SendAskHeart)
        {
            this.IsFinished = true;
            if (GameEnviroment.Instance.EnableGA)
            {
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Social:Fill A Heart From Inbox");
                UnityEngine.Analytics.AnalyticsEvent.Custom("Social:Fill A Heart From Inbox");
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddResourceEvent(
                    GameAnalyticsSDK.GAResourceFlowType.Source,
                    PurchasedItem.Item_AddOneHeart.ToString(),
                    1,
                    "Social",
                    "HeartFromFriends");
            }
            LocalUser.Current.GameStatistics.GetHeartCount++;
			GameUserItemManager.Instance.AddItem(PurchasedItem.Item_AddOneHeart, 1, 0);
            if (onSuccess != null)
            {
                onSuccess();
            }
        }
        else if(MsgType == KiiMsgType.AskUnLockHelp)
        {
            // The help count is raised before the reply's outcome is known. The message's MsgData
            // is passed on unchanged in the AgreeUnLockHelp reply.
            LocalUser.Current.GameStatistics.UnLockBlockHelpCount++;
            CloudStore.Instance.UploadGameMessage(this.FromUserId,KiiMsgType.AgreeUnLockHelp,delegate {
                this.IsFinished = true;
                if (onSuccess != null)
                {
                    onSuccess();
                }
            },onError,this.MsgData);
            if (GameEnviroment.Instance.EnableGA)
            {
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Social:Help Friend To Unlock");
            }
        }
        else if(this.MsgType == KiiMsgType.AskHeart)
        {
            // Answering a request sends a SendGiftHeart message back, which the receiver's Read
            // turns into one heart.
            CloudStore.Instance.UploadGameMessage(this.FromUserId,KiiMsgType.SendGiftHeart,delegate {
                this.IsFinished = true;
                if (onSuccess != null)
                {
                    onSuccess();
                }
            },onError,string.Empty);
            LocalUser.Current.GameStatistics.SendHeartCount++;
            if (GameEnviroment.Instance.EnableGA)
            {
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Social:Help A Heart To Friend");
                UnityEngine.Analytics.AnalyticsEvent.Custom("Social:Help A Heart To Friend");
            }
        }
        else if(this.MsgType == KiiMsgType.SendFriendRequest)
        {
            // MsgData holds '&'-separated ids; when it is empty, null is passed instead of an
            // array.
            string[] otherIdInfo = null;
            if(!string.IsNullOrEmpty(MsgData))
            {
                otherIdInfo = MsgData.Split('&');
            }

            CloudStore.Instance.AgreeToBeFriend(FromUserId, otherIdInfo, ()=> {
                this.IsFinished = true;
                if(onSuccess != null)
                {
                    onSuccess();
                }
            }, onError);
        }
        else if(this.MsgType == KiiMsgType.AskReduceRiddleTime)
        {
            CloudStore.Instance.UploadGameMessage(this.FromUserId,KiiMsgType.SendReduceRiddleTime,delegate {
                this.IsFinished = true;
                if (onSuccess != null)
                {
                    onSuccess();
                }
            },onError,this.MsgData);
            if (GameEnviroment.Instance.EnableGA)
            {
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Social:Reduce Riddle Time Friend");
            }
        }
        // Deletion is issued straight after the handling above. Its result is only logged on
        // success; failures pass silently.
        this.Delete((d, state) =>
        {
            if(state.ResponseSuccess)
            {
                Debug.Log("[kiicloud] delete msg success!");
            }
        });
    }
    //0
    public KiiMsgType MsgType
    {
        get
        {
            // Stored as an int and cast back, so an unknown number yields a value outside the
            // named members.
            return (KiiMsgType)this.Get<int>("Value1");
        }
        set
        {
            this["Value1"] = value.ToInt();
        }
    }
    //1
    public string MsgData
    {
        get
        {
            return this.Get<string>("Value2");
        }
        set
        {
            this["Value2"] = value;
        }
    }
    //2
    public string DisplayName
    {
        get
        {
            return this.Get<string>("Value3");
        }
        set
        {
            this["Value3"] = value;
        }
    }
    //3
    public string FromUserId
    {
        get
        {
            return this.Get<string>("Value4");
        }
        set
        {
            this["Value4"] = value;
        }
    }

    /// <summary>
    /// Held on this object only; in this class neither flag is written to a Value slot.
    /// </summary>
    public bool IsRead{get;set;}
    public bool IsFinished{get;set;}
    //4
    public string HeadUrl
    {
        get{
            return this.Get<string>("Value5");
        }
        set
        {
            this["Value5"] = value;
        }
    }
}

/// <summary>
/// A friend's record spread over slots Value1 to Value14. Stars and Scores are kept as strings in
/// the record and parsed into cached arrays.
/// </summary>
public class CloudFriendData:CloudObject
{
    /// <summary>
    /// Caches of the parsed Value8 and Value9 strings, filled on first read.
    /// </summary>
    private int[] m_stars;
    private int[] m_scores;


    public CloudFriendData()
    {
        this["DataType"] = (int)KiiCloudDataType.Friend;
    }
    //0
    public DateTime SendHeartTime
    {
        get
        {
            return this.Get<DateTime>("Value1");
        }
        set
        {
            this["Value1"] = value;
        }
    }
    //1
    public DateTime RequestHeartTime
    {
        get
        {
            return this.Get<DateTime>("Value2");
        }
        set
        {
            this["Value2"] = value;
        }
    }
    //2
    public DateTime SendHelpTime
    {
        get
        {
            return this.Get<DateTime>("Value3");
        }
        set
        {
            this["Value3"] = value;
        }
    }
    //3
    public DateTime RequestHelpTime
    {
        get
        {
            return this.Get<DateTime>("Value4");
        }
        set
        {
            this["Value4"] = value;
        }
    }
    //4
    public string FriendUserId
    {
        get
        {
            return this.Get<string>("Value5");
        }
        set
        {
            this["Value5"] = value;
        }
    }
    //5
    public string DisplayName
    {
        get
        {
            return this.Get<string>("Value6");
        }
        set
        {
            this["Value6"] = value;
        }
    }
    //6
    public int AvailabeStage
    {
        get
        {
            return this.Get<int>("Value7");
        }
        set
        {
            this["Value7"] = value;
        }
    }
    //7
    public int[] Stars
    {
        get
        {
            // Parsed once, sized to the total stage count. Later edits to elements of the returned
            // array do not reach Value8 until the array is assigned through the setter.
            if(m_stars == null)
            {
                m_stars = StringHelper.TransStringToIntArray(this.Get<string>("Value8"),CapsConfig.TotalStageCount);
            }
            return m_stars;
        }
        set
        {
            // The cache and the stored string are updated together, so the next read returns this
            // array without re-parsing.
            m_stars = value;
            this["Value8"] = StringHelper.TransArrayIntToString(m_stars);
        }
    }
    //8
    public int[] Scores
    {
        get
        {
            if(m_scores == null)
            {
                m_scores = StringHelper.TransStringToIntArray(this.Get<string>("Value9"),CapsConfig.TotalStageCount);
            }
            return m_scores;
        }
        set
        {
            m_scores = value;
            this["Value9"] = StringHelper.TransArrayIntToString(m_scores);
        }
    }
    //9
    public string HeadUrl
    {
        get
        {
            return this.Get<string>("Value10");
        }
        set
        {
            this["Value10"] = value;
        }
    }
    //10
    public int FinishedStage
    {
        get
        {
            return this.Get<int>("Value11");
        }
        set
        {
            this["Value11"] = value;
        }
    }
    //11
    public DateTime LastLoginTime
    {
        get
        {
            return this.Get<DateTime>("Value12");
        }
        set
        {
            this["Value12"] = value;
        }
    }
    //12
    public int TotalStars
    {
        get
        {
            return this.Get<int>("Value13");
        }
        set
        {
            this["Value13"] = value;
        }
    }
    //13
    public string SocialPlateformId
    {
        get
        {
            return this.Get<string>("Value14");
        }
        set
        {
            this["Value14"] = value;
        }
    }
    /// <summary>
    /// JsonIgnore keeps these out of Newtonsoft serialization; Rank has no such attribute and is
    /// serialized.
    /// </summary>
    [JsonIgnore]
    public Texture2D HeadImg{get;set;}
    public int Rank{get;set;}
    [JsonIgnore]
    public bool IsNew{get;set;}
    [JsonIgnore]
    public bool IsDelete{get;set;}
    [JsonIgnore]
    public KiiFriendEnterMode EnterMode{get;set;}
}

/// <summary>
/// Records a redeemed code together with the date it was used.
/// </summary>
public class CloudUserUseCode : CloudObject
{
    public CloudUserUseCode()
    {
        this["DataType"] = (int)KiiCloudDataType.UseCode;
    }

    public string RewordCode
    {
        get
        {
            return this.Get<string>("Value1");
        }
        set
        {
            this["Value1"] = value;
        }
    }
    
    public DateTime UseDate
    {
        get
        {
            return this.Get<DateTime>("Value2");
        }
        set
        {
            this["Value2"] = value;
        }
    }
}

/// <summary>
/// A save backup: a version number, the data as one string, and the FinishedRollBack string.
/// </summary>
public class CloudBackUpData:CloudObject
{
    public CloudBackUpData()
    {
        this["DataType"] = (int)KiiCloudDataType.BackUp;
    }

    public int DataVersion
    {
        get
        {
            return this.Get<int>("Value1");
        }
        set
        {
            this["Value1"] = value;
        }
    }

    public string Data
    {
        get
        {
            return this.Get<string>("Value2");
        }
        set
        {
            this["Value2"] = value;
        }
    }

    public string FinishedRollBack
    {
        get
        {
            return this.Get<string>("Value3");
        }
        set
        {
            this["Value3"] = value;
        }
    }
}

public class CloudInviteData : CloudObject
{
    public CloudInviteData()
    {
        this["DataType"] = (int)KiiCloudDataType.Invite;
    }

    public string PlatformUserId
    {
        get
        {
            return this.Get<string>("Value1");
        }
        set
        {
            this["Value1"] = value;
        }
    }

    public int Platform
    {
        get
        {
            return this.Get<int>("Value2");
        }
        set
        {
            this["Value2"] = value;
        }
    }

}

public class CloudUserPublicData : CloudObject
{
    public CloudUserPublicData()
    {
        this["DataType"] = (int)KiiCloudDataType.UserPublicData;
    }

    public int Sentiment
    {
        get
        {
            return this.Get<int>("Value1");
        }
        set
        {
            this["Value1"] = value;
        }
    }

    public int SentimentChance
    {
        get
        {
            return this.Get<int>("Value2");
        }
        set
        {
            this["Value2"] = value;
        }
    }

}

public class CloudFriends : CloudObject
{
    public CloudFriends()
    {
        this["DataType"] = (int)KiiCloudDataType.UserFriends;
    }

    public string Friends
    {
        get
        {
            return this.Get<string>("Value1");
        }
        set
        {
            this["Value1"] = value;
        }
    }
}

/// <summary>
/// Copies fields out of a record and keeps the record for Save. The parameterless constructor
/// leaves m_data unset, so Save needs the record constructor. Gold and PetPoint are neither read
/// nor saved here.
/// </summary>
public class CloudChallengeMonthData
{
    private CloudObject m_data;
    public CloudChallengeMonthData() { }

    public CloudChallengeMonthData(CloudObject data)
    {
        m_data = data;
        // Reputation is read unconditionally. The string fields are read only when present and
        // otherwise stay null.
        Reputation = data["Reputation"].ToInt();
        if(data.Has("UserName"))
        {
            UserName = data["UserName"].ToString();
        }
        if(data.Has("Head"))
        {
            Head = data["Head"].ToString();
        }
        if(data.Has("UserId"))
        {
            UserId = data["UserId"].ToString();
        }
    }

    /// <summary>
    /// Writes the four mapped fields back onto the kept record and saves it; the empty callback
    /// ignores the result.
    /// </summary>
    public void Save()
    {
        m_data["Reputation"] = Reputation;
        m_data["UserName"] = UserName;
        m_data["Head"] = Head;
        m_data["UserId"] = UserId;
        m_data.Save((d, state) =>
        {
        });
    }

    public string UserName { get; set; }
    public int Reputation { get; set; }
    public int Gold { get; set; }
    public int PetPoint { get; set; }
    public string Head { get; set; }
    public string UserId { get; set; }
}

public class CloudPaymentOrder
{
    public CloudPaymentOrder() { }

    /// <summary>
    /// Each field is copied only when present, so a missing int stays 0 and a missing string stays
    /// null.
    /// </summary>
    public CloudPaymentOrder(CloudObject data)
    {
        if(data.Has("UserId"))
        {
            UserId = ((object)data["UserId"]).ToString();
        }
        if(data.Has("OrderId"))
        {
            OrderId = ((object)data["OrderId"]).ToString();
        }
        if(data.Has("State"))
        {
            State = ((object)data["State"]).ToInt();
        }
        if(data.Has("PayIndex"))
        {
            PayIndex = ((object)data["PayIndex"]).ToInt();
        }
    }

    public string UserId{ get; set; }
    public string OrderId{ get; set; }
    public int State{ get; set; }
    public int PayIndex { get; set; }
}
