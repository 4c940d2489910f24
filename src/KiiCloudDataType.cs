/// <summary>
/// The kinds of cloud record (the record's "DataType"); saved as numbers.
/// </summary>
public enum KiiCloudDataType
{
    GameMsg,
    Friend,
    UseCode,
    BackUp,
    Invite,
    UserPublicData,
    UserFriends,
}
