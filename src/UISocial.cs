using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The social window: the inbox, one row per message with a button that answers it, and the ways to
/// find friends.
/// </summary>
public class UISocial : UIWindow
{
    Transform m_list;

    public override void OnCreate()
    {
        m_list = GetChildComponent<Transform>("MsgList");
        GetChildComponent<UILabel>("NoMsg").text = Localization.Get("SocialNoMsg");
        AddChildComponentMouseClick("CloseBtn", () => LoginState.Instance.ClosePopUpWindow());
        AddChildComponentMouseClick("AddFriendBtn", () => UIWindowManager.Singleton.GetUIWindow<UIAddFriend>().ShowAddFriendUI());
        AddChildComponentMouseClick("InviteBtn", () => LoginState.Instance.PopUpSubWindow(UIWindowManager.Singleton.GetUIWindow<UINewInviteFriends>()));
        // The friends of a social network need that network's login.
        AddChildComponentMouseClick("ConnectBtn", () => LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UINeedLogin>()));
    }

    /// <summary>Reads the inbox, then shows the window.</summary>
    public void ShowSocialUI()
    {
        CloudLoginManager.Instance.CurrentUser.ReadMessages(() => LoginState.Instance.PopUpWindow(this));
    }

    public override void OnShow()
    {
        List<CloudMessageData> messages = CloudLoginManager.Instance.CurrentUser.Messages;
        GetChildComponent<UILabel>("NoMsg").gameObject.SetActive(messages.Count == 0);
        for (int i = 0; i < Math.Max(messages.Count, m_list.childCount); i++)
        {
            Transform row = UIToolkits.FindChild(m_list, "Msg" + i);
            row.gameObject.SetActive(i < messages.Count);
            if (i < messages.Count)
            {
                CloudMessageData message = messages[i];
                UIToolkits.FindComponent<UILabel>(row, "Text").text = message.MsgType + ": " + message.FromUserId;
                UIToolkits.AddChildComponentMouseClick(row, "ReadBtn", () => Read(message));
            }
        }
    }

    /// <summary>Answers the message; it leaves the inbox at once, as Read deletes it from the cloud.</summary>
    void Read(CloudMessageData message)
    {
        CloudLoginManager.Instance.CurrentUser.Messages.Remove(message);
        message.Read();
        OnShow();
    }
}
