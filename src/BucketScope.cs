/// <summary>
/// Whose a cloud bucket is: the application's or a user's.
/// </summary>
public enum BucketScope
{
    Application,
    User,
}
