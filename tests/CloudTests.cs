/*
 * Checks the game's cloud records against the server it keeps as a JSON file in the player's data
 * folder. NewPlayer makes a player whose first session created a single device user. Tests then
 * edit that file to plant messages from friend1, run one or more sessions inside Fresh.Run through
 * TestGame or GameSession, and drive them with taps, waits and network switches. After a session
 * the file is read again to see what the game wrote: the user's fields, the replies in friend1's
 * bucket and the records left in the user's own bucket.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using KiiCorp.Cloud.Storage;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;

public class CloudTests
{
    static JObject Server(string dir)
    {
        // Parses the whole file on each call, so a read after a session sees what the game last
        // wrote.
        return JObject.Parse(File.ReadAllText(Path.Combine(dir, "KiiCloud.json")));
    }

    /// <summary>The records in a user's bucket on the server.</summary>
    static List<JObject> Records(string dir, string user)
    {
        // Every step but GameData must exist, or an indexer gives null and the next one throws; a
        // user without that bucket yields an empty list.
        JToken bucket = Server(dir)["users"][user]["buckets"]["GameData"];
        return bucket == null ? new List<JObject>() : bucket.Cast<JObject>().ToList();
    }

    /// <summary>A new player who started once (so has a device user) and reached the missions' stage.</summary>
    static string NewPlayer(out string user)
    {
        string dir = TestGame.NewDir();
        TestGame.Save(dir, "{\"StageAvailableCount\": 4}");
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            TestGame.Run("quit");
        });
        // Single throws unless the first session left exactly one user, whose ID the tests then
        // use.
        user = ((JObject)Server(dir)["users"]).Properties().Single().Name;
        return dir;
    }

    /// <summary>Puts messages from "friend1" into the user's inbox in the server's file, as that player's game would.</summary>
    static void Send(string dir, string user, params (KiiMsgType type, string data)[] messages)
    {
        JObject server = Server(dir);
        JObject buckets = (JObject)server["users"][user]["buckets"];
        // Makes the GameData array when the user has none yet; the assignment's value is the new
        // array.
        JArray inbox = (JArray)(buckets["GameData"] ?? (buckets["GameData"] = new JArray()));
        foreach (var message in messages)
        {
            inbox.Add(new JObject { ["_id"] = Guid.NewGuid().ToString("N"), ["DataType"] = (int)KiiCloudDataType.GameMsg, ["Value1"] = (int)message.type, ["Value2"] = message.data, ["Value4"] = "friend1" });
        }
        // Written before the next session starts, so the game finds the messages in the inbox.
        File.WriteAllText(Path.Combine(dir, "KiiCloud.json"), server.ToString());
    }

    /// <summary>The number on the HUD's social badge; empty while it is hidden.</summary>
    static string SocialBadge()
    {
        UnityEngine.GameObject count = UnityPlayer.Player.Find("UIHud/SocialBoard/Count");
        // Find gives null when the path is missing, which would throw here; a hidden badge counts
        // as empty.
        return count.activeInHierarchy ? count.GetComponent<UILabel>().text : "";
    }

    [Fact]
    public void TheDeviceUserComesBackAndAMissionClaimUploadsThePlayer()
    {
        string dir = NewPlayer(out string user);
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            Assert.Equal(KiiLoginState.LoginSuccess, CloudLoginManager.Instance.CurrLoginState);
            Assert.Equal(user, CloudLoginManager.Instance.CurrentUser.User.ID);
            // Setting the stored progress to the current mission's target makes the mission
            // complete, so its claim pays out.
            DB.SetInt("MissionProgress", MissionManager.Instance.GetCurMissionTargetProgress());
            // The waits run frames for the popups to open and the upload to finish before the
            // server file is read.
            TestGame.Run("tap UIHud/MissionBtn", "tap UIMission/OKBtn", "wait 1", "tap UINewItem/OKBtn", "wait 3");
            Assert.Equal(50, LocalUser.Current.Coins);
        });
        // The upload writes the player's fields on the user's server record: the 50 coins from the
        // claim and the saved stage 4.
        JToken record = Server(dir)["users"][user]["fields"];
        Assert.Equal(50, (int)record["Coins"]);
        Assert.Equal(4, (int)record["StageAvailableCount"]);
    }

    [Fact]
    public void AGiftHeartFillsTheSocialBadgeAndReadingItGivesAHeart()
    {
        string dir = NewPlayer(out string user);
        Send(dir, user, (KiiMsgType.SendGiftHeart, ""));
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            // Four seconds of frames let the game fetch the inbox and show the badge.
            TestGame.Run("wait 4");
            Assert.Equal("1", SocialBadge());
            int hearts = GameUserItemManager.Instance.GetItemCount(PurchasedItem.Item_AddOneHeart);
            TestGame.Run("tap UIHud/SocialBtn");
            Assert.Contains("SendGiftHeart: friend1", TestGame.Run("show UISocial"));
            TestGame.Run("tap UISocial/Msg0/ReadBtn", "tap UISocial/CloseBtn", "wait 4");
            Assert.Equal(hearts + 1, GameUserItemManager.Instance.GetItemCount(PurchasedItem.Item_AddOneHeart));
            Assert.Equal("", SocialBadge());
        });
        // A gift that has been read leaves no record in the user's bucket on the server.
        Assert.Empty(Records(dir, user));
    }

    [Fact]
    public void RequestsAreAnsweredInTheAskersInbox()
    {
        string dir = NewPlayer(out string user);
        Send(dir, user, (KiiMsgType.AskHeart, ""), (KiiMsgType.AskUnLockHelp, "Blocker2"), (KiiMsgType.SendFriendRequest, "fb1&gp2"));
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            // Each read removes the message, so the next one moves up to Msg0 and three taps read
            // all three.
            TestGame.Run("tap UIHud/SocialBtn", "tap UISocial/Msg0/ReadBtn", "tap UISocial/Msg0/ReadBtn", "tap UISocial/Msg0/ReadBtn");
            Assert.Contains("NoMsg", TestGame.Run("show UISocial"));
        });
        // Each request is answered in friend1's bucket: a heart for the heart request, an
        // agreement naming the same blocker for the unlock, and a friend record naming this user
        // for the friend request.
        List<JObject> theirs = Records(dir, "friend1");
        Assert.Contains(theirs, r => (int)r["DataType"] == 0 && (int)r["Value1"] == (int)KiiMsgType.SendGiftHeart && (string)r["Value4"] == user);
        Assert.Contains(theirs, r => (int)r["Value1"] == (int)KiiMsgType.AgreeUnLockHelp && (string)r["Value2"] == "Blocker2");
        Assert.Contains(theirs, r => (int)r["DataType"] == 1 && (string)r["Value5"] == user);
        // Accepting the friend request also leaves this user a single friend record for friend1,
        // which keeps the request's data in Value14.
        JObject mine = Records(dir, user).Single();
        Assert.Equal(1, (int)mine["DataType"]);
        Assert.Equal("friend1", (string)mine["Value5"]);
        Assert.Equal("fb1&gp2", (string)mine["Value14"]);
    }

    [Fact]
    public void TheRecordsOfCloudDataKeepTheirFieldsThroughTheServer()
    {
        string dir = NewPlayer(out string user);
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            DateTime when = new DateTime(2024, 5, 6, 7, 8, 9);
            // Every save must report success; a failure shows as a failed assertion inside the
            // callback.
            Action<CloudObject, CloudResult> saved = (r, state) => Assert.True(state.ResponseSuccess);
            new CloudFriendData { FriendUserId = "f2", DisplayName = "Ann", AvailabeStage = 7, SendHeartTime = when, Stars = new[] { 3, 2, 1 }, TotalStars = 6 }.Save(saved);
            new CloudUserUseCode { RewordCode = "CODE1", UseDate = when }.Save(saved);
            new CloudBackUpData { DataVersion = 3, Data = "{}", FinishedRollBack = "yes" }.Save(saved);
            new CloudInviteData { PlatformUserId = "p9", Platform = 2 }.Save(saved);
            new CloudUserPublicData { Sentiment = 4, SentimentChance = 1 }.Save(saved);
            new CloudFriends { Friends = "f2&f3" }.Save(saved);
            // These two are plain CloudObjects made straight in application buckets by name, not
            // in the user's bucket.
            CloudObject month = CloudObject.Wrap<CloudObject>(Kii.Bucket("ChallengeMonth").NewKiiObject());
            month["Reputation"] = 0;
            new CloudChallengeMonthData(month) { Reputation = 12, UserName = "Ann", Head = "h.png", UserId = "f2" }.Save();
            CloudObject order = CloudObject.Wrap<CloudObject>(Kii.Bucket("PaymentOrder").NewKiiObject());
            order["OrderId"] = "o1";
            order["State"] = 2;
            order["PayIndex"] = 7;
            order.Save(saved);
            TestGame.Run("quit");
        });
        // A new session reads everything back from the server file, so the checks below prove that
        // each field went through it.
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            // found is read as soon as Query returns, so the callback must have run by then;
            // Single also demands exactly one record of that type.
            T Load<T>(KiiCloudDataType type) where T : CloudObject, new()
            {
                T found = null;
                new CloudBucket(CloudUser.BucketName, BucketScope.User).Query<T>(new KiiQuery(KiiClause.Equals("DataType", (int)type)), (list, state) => found = list.Single());
                return found;
            }
            CloudFriendData friend = Load<CloudFriendData>(KiiCloudDataType.Friend);
            // Only the first three stars are compared.
            Assert.Equal(("f2", "Ann", 7, new DateTime(2024, 5, 6, 7, 8, 9), 6, "3,2,1"),
                (friend.FriendUserId, friend.DisplayName, friend.AvailabeStage, friend.SendHeartTime, friend.TotalStars, string.Join(",", friend.Stars.Take(3))));
            CloudUserUseCode code = Load<CloudUserUseCode>(KiiCloudDataType.UseCode);
            Assert.Equal(("CODE1", new DateTime(2024, 5, 6, 7, 8, 9)), (code.RewordCode, code.UseDate));
            CloudBackUpData backup = Load<CloudBackUpData>(KiiCloudDataType.BackUp);
            Assert.Equal((3, "{}", "yes"), (backup.DataVersion, backup.Data, backup.FinishedRollBack));
            CloudInviteData invite = Load<CloudInviteData>(KiiCloudDataType.Invite);
            Assert.Equal(("p9", 2), (invite.PlatformUserId, invite.Platform));
            CloudUserPublicData likes = Load<CloudUserPublicData>(KiiCloudDataType.UserPublicData);
            Assert.Equal((4, 1), (likes.Sentiment, likes.SentimentChance));
            Assert.Equal("f2&f3", Load<CloudFriends>(KiiCloudDataType.UserFriends).Friends);
            new CloudBucket("ChallengeMonth", BucketScope.Application).Query(null, (list, state) =>
            {
                CloudChallengeMonthData month = new CloudChallengeMonthData(list.Single());
                Assert.Equal((12, "Ann", "h.png", "f2"), (month.Reputation, month.UserName, month.Head, month.UserId));
            });
            new CloudBucket("PaymentOrder", BucketScope.Application).Query(null, (list, state) =>
            {
                CloudPaymentOrder order = new CloudPaymentOrder(list.Single());
                // UserId was never set, so it comes back null.
                Assert.Equal(("o1", 2, 7, null), (order.OrderId, order.State, order.PayIndex, order.UserId));
            });
        });
    }

    [Fact]
    public void ACloudObjectsTypedFieldsComeBackFromTheFileAndASavedRecordIsReplaced()
    {
        string dir = NewPlayer(out string user);
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            CloudObject record = new CloudObject();
            record["Int"] = 41;
            record["Text"] = "7";
            record["When"] = new DateTime(2025, 2, 3, 4, 5, 6);
            // Missing keys give the type's default: false, 0, null and DateTime.MinValue.
            Assert.Equal((false, 0, null, DateTime.MinValue), (record.Has("None"), record.Get<int>("None"), record.Get<string>("None"), record.Get<DateTime>("None")));
            Action<CloudObject, CloudResult> done = (r, state) => Assert.True(state.ResponseSuccess);
            record.Save(done);
            record["Int"] = 42;
            // Saving again updates the same record rather than adding one, and the record that is
            // saved and then deleted leaves nothing, so the next session finds a single record
            // holding 42.
            record.Save(done);
            CloudObject gone = new CloudObject();
            gone.Save(done);
            gone.Delete(done);
            TestGame.Run("quit");
        });
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            new CloudBucket(CloudUser.BucketName, BucketScope.User).Query(null, (list, state) =>
            {
                CloudObject record = list.Single();
                // A string field read as int converts "7" to 7, and the DateTime comes back whole
                // from the file.
                Assert.Equal((42, "7", 7, new DateTime(2025, 2, 3, 4, 5, 6)), (record.Get<int>("Int"), record.Get<string>("Text"), record.Get<int>("Text"), record.Get<DateTime>("When")));
            });
        });
    }

    [Fact]
    public void EachMessageTypeIsAnsweredItsOwnWayAndAFailedReplyKeepsTheMessage()
    {
        string dir = NewPlayer(out string user);
        // Five messages, of which the badge counts three; only the riddle-time request sends a
        // reply, and the unlock request is left to fail offline.
        Send(dir, user, (KiiMsgType.AgreeUnLockHelp, "Blocker2"), (KiiMsgType.SendReduceRiddleTime, "R1"), (KiiMsgType.AskReduceRiddleTime, "R2"), (KiiMsgType.SendAskHeart, ""), (KiiMsgType.AskUnLockHelp, "Blocker3"));
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            TestGame.Run("wait 4");
            Assert.Equal("3", SocialBadge());
            int hearts = GameUserItemManager.Instance.GetItemCount(PurchasedItem.Item_AddOneHeart);
            // A fixed copy, so inbox[4] stays the fifth message while reading changes the live
            // inbox.
            List<CloudMessageData> inbox = CloudLoginManager.Instance.CurrentUser.Messages.ToList();
            for (int i = 0; i < 4; i++)
            {
                inbox[i].Read();
            }
            // Of the four messages read, one gives a heart.
            Assert.Equal(hearts + 1, GameUserItemManager.Instance.GetItemCount(PurchasedItem.Item_AddOneHeart));
            TestGame.Run("net off");
            bool failed = false;
            // With the network off the unlock reply cannot be sent: the failure callback runs and
            // the message stays unfinished.
            inbox[4].Read(null, () => failed = true);
            Assert.True(failed && !inbox[4].IsFinished);
            TestGame.Run("net on");
            // Reading again once online leaves only the unfinished message; its reply is not sent
            // again in this session, as friend1's single record shows.
            CloudLoginManager.Instance.CurrentUser.ReadMessages(null);
            Assert.Equal(KiiMsgType.AskUnLockHelp, CloudLoginManager.Instance.CurrentUser.Messages.Single().MsgType);
        });
        JObject reply = Records(dir, "friend1").Single();
        Assert.Equal(((int)KiiMsgType.SendReduceRiddleTime, "R2"), ((int)reply["Value1"], (string)reply["Value2"]));
    }

    [Fact]
    public void TheServersNoticesShowAtLoginButNotOffline()
    {
        string dir = TestGame.NewDir();
        Fresh.Run(() =>
        {
            // The first login shows the server's notice; the second session shows the notice added
            // to the app's list in the file.
            GameSession.Start(dir);
            Assert.Contains("ContentTxt \"Welcome!", TestGame.Run("show UIServerNotice"));
            TestGame.Run("quit");
        });
        JObject server = Server(dir);
        ((JArray)server["app"]["ServerNotice"]).Add(new JObject { ["Content"] = "Second notice." });
        File.WriteAllText(Path.Combine(dir, "KiiCloud.json"), server.ToString());
        Fresh.Run(() =>
        {
            GameSession.Start(dir);
            Assert.Contains("Second notice.", TestGame.Run("show UIServerNotice"));
            TestGame.Run("quit");
        });
        Fresh.Run(() =>
        {
            // The third session starts offline and creates the application object by hand: no
            // notice appears, and the activity popup shows instead.
            Player.Start(dir);
            Player.Network = false;
            new GameObject("Match3Application").AddComponent<Match3Application>();
            TestGame.Run("wait 1");
            Assert.False(TestGame.Visible<UIServerNotice>());
            Assert.True(TestGame.Visible<UIActivity>());
        });
    }

    [Fact]
    public void ALostTokenGetsANewUserAndAnOfflineStartLogsInWhenTheNetworkIsBack()
    {
        string dir = NewPlayer(out string user);
        // Without the server file the saved token finds no user, so the game makes a new one.
        File.Delete(Path.Combine(dir, "KiiCloud.json"));
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            Assert.NotEqual(user, CloudLoginManager.Instance.CurrentUser.User.ID);
            TestGame.Run("net off");
            // A second login manager whose success handler reinitialises the gift bags; clearing
            // them first means the count of 2 can only come from that handler after the later
            // login.
            CloudLoginManager login = new CloudLoginManager { OnLoginSuccess = GiftBagManager.Instance.Init };
            GiftBagManager.Instance.GiftBags.Clear();
            login.RetryAutoLogin();
            // Offline, the retry ends in the OffLine state and an upload calls its failure
            // callback.
            Assert.Equal(KiiLoginState.OffLine, login.CurrLoginState);
            bool failed = false;
            login.UploadUserData(null, () => failed = true);
            Assert.True(failed);
            TestGame.Run("net on");
            login.RetryAutoLogin();
            Assert.Equal(KiiLoginState.LoginSuccess, login.CurrLoginState);
            Assert.Equal(2, GiftBagManager.Instance.GiftBags.Count);
        });
    }
}
