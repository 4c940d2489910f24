/*
 * Window type with only a constructor; all of its behaviour comes from UIWindow.
 */
using UnityEngine;
using FullSerializer;
public class UINewInviteFriends : UIWindow
{
    public UINewInviteFriends()
        : base()
    {
    }
}
