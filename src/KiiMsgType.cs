/// <summary>
/// The kinds of message players send each other through the cloud; saved as numbers.
/// </summary>
public enum KiiMsgType
{
    SendGiftHeart,
    SendAskHeart,
    AskHeart,
    AskUnLockHelp,
    AgreeUnLockHelp,
    SendFriendRequest,
    AskReduceRiddleTime,
    SendReduceRiddleTime,
}
