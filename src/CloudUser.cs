using System;
using System.Collections.Generic;

/// <summary>
/// The logged-in player on the cloud: the inbox and the saved data.
/// </summary>
public class CloudUser
{
    public List<CloudMessageData> Messages = new List<CloudMessageData>();

    /// <summary>Clears the player's saved data on the cloud.</summary>
    public void ClearCustomerData()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>Wipes the player's data on the server; done runs when it is gone.</summary>
    public void Clear(Action done)
    {
        throw new System.NotImplementedException();
    }
}
