/*
 * These tests start the game on saved keys and check the HUD through the text the show command
 * prints: the coin, pet-point and heart counters, the boards that appear at unlock stages, the
 * main menu and its switches, the add buttons, the free-coins video, the event boards, flying
 * rewards, badges and pulses, and the heart board's timers. StartQuiet writes the keys to a new
 * folder, starts the game and clears the login pop-ups, so every tap begins with no pop-up in
 * front. Visible, ClosePopUps, Keys and NoDaily are used unqualified through the static import of
 * TestGame.
 */
using System;
using UnityEngine;
using UnityPlayer;
using Xunit;
using static TestGame;

/// <summary>The HUD's counters, boards, menu and buttons, as a player taps them.</summary>
public class HudTests
{
    /// <summary>
    /// Thirty stages open with 29 finished, stars 3, 3 and 2 on the first three stages, and the
    /// challenge opened; the stars add up to the 8 shown in TotalStarTxt.
    /// </summary>
    const string Advanced = "{\"StageAvailableCount\": 30, \"FinishedStageCount\": 29, \"StageStars\": \"3,3,2\", \"HasOpenChallenge\": 1}";

    /// <summary>Starts on saved keys and puts the login pop-ups away.</summary>
    static void StartQuiet(string keys)
    {
        string dir = TestGame.NewDir();
        TestGame.Save(dir, keys);
        TestGame.Start(dir);
        ClosePopUps();
        // The one-second wait lets the HUD settle before anything is read.
        TestGame.Run("wait 1");
    }


    static T Part<T>(string path)
    {
        // The path is relative to UIHud, so Part<TweenColor>("HeartMax") reads the component on
        // UIHud/HeartMax.
        return Player.Find("UIHud/" + path).GetComponent<T>();
    }

    [Fact]
    public void CountersShowTheSavedPlayerAndFollowACoinGrant()
    {
        Fresh.Run(() =>
        {
            StartQuiet("{\"Coins\": 120, \"PetPoint\": 7, \"HeartCount\": 3}");
            string hud = TestGame.Run("show UIHud");
            Assert.Contains("MoneyNumber \"120\"", hud);
            Assert.Contains("CampaionPointCount \"7\"", hud);
            Assert.Contains("HeartNum \"3/5\"", hud);
            PaymentManager.GetInstance().AddCoins(30);
            // The grant of 30 brings 120 to 150, but the label is read only after a one-second
            // wait.
            Assert.Contains("MoneyNumber \"150\"", TestGame.Run("wait 1", "show UIHud"));
        });
    }

    [Fact]
    public void BoardsComeAtTheirUnlockStages()
    {
        Fresh.Run(() =>
        {
            StartQuiet("{}");
            string hud = TestGame.Run("show UIHud");
            Assert.DoesNotContain("MissionBoard", hud);
            Assert.DoesNotContain("DailyRewardBoard", hud);
            Assert.DoesNotContain("LuckyDrawBoard", hud);
            // An empty save shows no boards and a star count of 0.
            Assert.Contains("TotalStarTxt \"0/60\"", hud);
        });
        Fresh.Run(() =>
        {
            StartQuiet(Advanced);
            string hud = TestGame.Run("show UIHud");
            Assert.Contains("MissionBoard", hud);
            // The Aim line right under DailyRewardBtn marks the daily reward as ready to collect.
            Assert.Matches("DailyRewardBoard\n +DailyRewardBtn \\[button\\]\n +Aim", hud);
            // The lucky-draw board must show a count from 1 to 9 two lines below its name.
            Assert.Matches("LuckyDrawBoard\n.*\n.*\n +Count \"[1-9]\"", hud);
            Assert.Contains("TotalStarTxt \"8/147\"", hud);
            TestGame.Run("tap UIHud/DailyRewardBtn");
            Assert.True(Visible<UIDailyRewards>());
        });
    }

    [Fact]
    public void MainMenuOpensItsWindowsAndSavesTheSwitches()
    {
        string dir = TestGame.NewDir();
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            ClosePopUps();
            // BagBtn is not listed until MainBtn opens the menu.
            Assert.DoesNotContain("BagBtn", TestGame.Run("show UIHud"));
            TestGame.Run("tap UIHud/MainBtn", "wait 1");
            Assert.Contains("ArchivementBtn [button]", TestGame.Run("show UIHud"));
            TestGame.Run("tap UIHud/BagBtn");
            Assert.True(Visible<UIBaggage>());
            TestGame.Run("tap UIHud/SettingBtn");
            Assert.True(Visible<UISetting>());
            TestGame.Run("tap UIHud/ArchivementBtn");
            Assert.True(Visible<UIArchivement>());
            TestGame.Run("tap UIHud/MapBtn");
            Assert.True(Visible<UIBlockerSelector>());
            TestGame.Run("tap UIHud/MyInfoBtn");
            Assert.True(Visible<UIUserInfo>());
            TestGame.Run("tap UIHud/OutBtn");
            Assert.True(Visible<UIQuitConfirm>());
            // The quit confirmation is closed directly; tapping OutBtn again here would go through
            // that dialog.
            LoginState.Instance.ClosePopUpWindow(false, true);

            // Inside a level the same MainBtn opens a menu that has the music and sound switches.
            TestGame.Run("tap Map3D/Stage1", "tap UIStageInfo/PlayBtn", "wait 1", "tap UIHud/MainBtn", "wait 1");
            // The trailing newline makes the match fail if the sprite is already
            // OptionMusic_Close.
            Assert.Contains("MusicBtn [button] sprite=OptionMusic\n", TestGame.Run("show UIHud"));
            TestGame.Run("tap UIHud/MusicBtn", "tap UIHud/SoundBtn");
            string hud = TestGame.Run("show UIHud");
            Assert.Contains("MusicBtn [button] sprite=OptionMusic_Close", hud);
            Assert.Contains("SoundBtn [button] sprite=OptionSound_Close", hud);
            TestGame.Run("tap UIHud/HelpBtn");
            Assert.True(Visible<UIHowToPlay>());
            TestGame.Run("quit");
        });
        Fresh.Run(() =>
        {
            TestGame.Start(dir);
            Assert.False(GlobalVars.UseMusic);
            // The switches tapped in the first run come back off after a restart, so they were
            // saved.
            Assert.False(GlobalVars.UseSFX);
        });
    }

    [Fact]
    public void AddButtonsOpenTheStoreOrTheHeartsOrFlash()
    {
        Fresh.Run(() =>
        {
            StartQuiet("{}");
            TestGame.Run("tap UIHud/AddHeartBtn");
            // With hearts full, AddHeartBtn opens nothing and flashes the HeartMax marker instead.
            Assert.False(Visible<UINoMoreHearts>());
            Assert.True(Part<TweenColor>("HeartMax").enabled);
            HeartManager.HeartCount = 4;
            TestGame.Run("tap UIHud/AddHeartBtn");
            // With 4 hearts, the same button opens the no-more-hearts window.
            Assert.True(Visible<UINoMoreHearts>());
            LoginState.Instance.ClosePopUpWindow();
            TestGame.Run("tap UIHud/AddCoinBtn");
            Assert.Contains("CoinTab", TestGame.Run("show UIStore"));
            LoginState.Instance.ClosePopUpWindow();
            GameEnviroment.Instance.HideStore = 1;
            TestGame.Run("tap UIHud/AddCoinBtn");
            Assert.False(Visible<UIStore>());
            // With HideStore set to 1, the coin button gives a message instead of the store.
            Assert.Contains("MsgTxt \"The store is closed.\"", TestGame.Run("show UIMessageBox"));
        });
    }

    [Fact]
    public void FreeCoinsVideoPaysItsNumberAndRestsTenMinutes()
    {
        Fresh.Run(() =>
        {
            StartQuiet("{}");
            TestGame.Run("tap UIHud/VideoADBtn");
            // The mock ad opens at once, while its reward of 5 coins and the MapHudCoins local
            // countdown are already in place.
            Assert.Contains("MockMsg \"default\"", TestGame.Run("show UIMockADS"));
            Assert.Equal(5, DB.GetInt("Coins"));
            Assert.Contains("ItemNum \"x5\"", TestGame.Run("show UINewItem"));
            Assert.True(CountDownManager.Instance.CountDown("MapHudCoins", CountDownManager.CountDownType.Local));
            TestGame.Run("tap UIMockADS/CancelBtn", "tap UINewItem/OKBtn", "wait 2");
            string hud = TestGame.Run("show UIHud");
            // While the countdown runs, the video board is gone from the HUD.
            Assert.DoesNotContain("VideoADBoard", hud);
            Assert.Contains("HeartNum \"5/5\"", hud);
            Assert.Contains("MoneyNumber \"5\"", hud);
        });
    }

    [Fact]
    public void EventBoardsOpenTheirWindows()
    {
        Fresh.Run(() =>
        {
            // NoDaily is added to the Advanced keys, which keeps the daily reward from being
            // offered among the login pop-ups.
            StartQuiet(Advanced.Replace("}", ", " + NoDaily + "}"));
            Func<string, Type> open = button =>
            {
                LoginState.Instance.ClosePopUpWindow(false, true);
                TestGame.Run("tap UIHud/" + button, "wait 1");
                // open closes the top pop-up, taps the button, waits one second and returns the
                // new top pop-up's type, or null when nothing opened.
                return LoginState.Instance.GetPopUpWindow()?.GetType();
            };
            Assert.Equal(typeof(UIMission), open("MissionBtn"));
            Assert.Equal(typeof(UIActivityDraw), open("LuckyDrawBtn"));
            Assert.Equal(typeof(UIGift), open("GiftBagBtn"));
            Assert.Equal(typeof(UIPiggyInfo), open("PiggyBtn"));
            // The chase runs Monday to Thursday within its dates; on other days its board is hidden.
            Assert.Equal(ChasingManager.Instance.isActive ? typeof(UIChasingInfo) : null, open("ChasingBtn"));
            Assert.Equal(typeof(UISubscribe), open("SubscribeBtn"));
            Assert.Equal(typeof(UIRiddleRetry), open("RiddleBtn"));
            Assert.Equal(typeof(UIChallengeMap), open("ChallengeBtn"));
            // The social and Halloween windows are checked with Visible rather than through the
            // top pop-up's type.
            open("SocialBtn");
            Assert.True(Visible<UISocial>());
            open("HalloweenBtn");
            Assert.True(Visible<UIHalloweenMap>());

            // Christmas in place of Halloween, and the weekly collection moved to today: their boards come with the next refresh.
            GameEnviroment.Instance.OpenChristmas = true;
            // This maps today to a Monday-based number: Monday's DayOfWeek of 1 becomes 7 % 7 + 1
            // = 1, and Sunday's 0 becomes 7.
            CollectionManager.Instance.infos.ForEach(info => info.openDayOfWeek = ((int)DateTime.Now.DayOfWeek + 6) % 7 + 1);
            HudManager.Instance.JustShowMainMenu();
            TestGame.Run("wait 0.1");
            // The boards are rebuilt only by this refresh, so the Christmas and collection changes
            // are seen only from here on.
            HudManager.Instance.ShowMapItems();
            string hud = TestGame.Run("wait 0.1", "show UIHud");
            Assert.DoesNotContain("HalloweenBoard", hud);
            Assert.Equal(typeof(UICollectionInfo), open("CollectionBtn"));
            open("ChristmasBtn");
            Assert.True(Visible<UIChristmasMap>());
        });
    }

    [Fact]
    public void FlyRewardsGrantGoldPetPointsAndItemsThenCallBack()
    {
        Fresh.Run(() =>
        {
            StartQuiet("{}");
            Transform from = GameObject.Find("UIHud").transform;
            int calls = 0;
            // The string lists gold, pet points and two items; only the first of the two items is
            // checked by count, the heart item through IsFreeHeart.
            HudManager.Instance.PlayFlyRewards(CapsConfig.TranslateStrToRewards("Gold:40,PetPoint:6,ItemPreGame_AddEatColor:2,Item_InfiniteHeart:1:3"), from, () => calls++);
            Assert.Equal(2, GameUserItemManager.Instance.GetItemCount(PurchasedItem.ItemPreGame_AddEatColor));
            Assert.True(HeartManager.IsFreeHeart());
            // Items and the free heart are granted at once, while the 40 coins and 6 pet points
            // arrive only when the flight ends.
            Assert.Equal(0, DB.GetInt("Coins"));
            TestGame.Run("wait 6");
            Assert.Equal(40, DB.GetInt("Coins"));
            Assert.Equal(6, LocalUser.Current.PetPoint);
            // The callback runs once, after the whole flight.
            Assert.Equal(1, calls);
            HudManager.Instance.PlayFlyItem(PurchasedItem.Item_InfiniteHeart, from, 1, () => calls++);
            TestGame.Run("wait 1");
            // A single flying item also calls its callback, so the count rises to 2.
            Assert.Equal(2, calls);
        });
    }

    [Fact]
    public void ButtonStateShowsBadgeAimAndPulsesTheFirstCollectableOnly()
    {
        Fresh.Run(() =>
        {
            StartQuiet(Advanced);
            Transform lucky = Player.Find("UIHud/LuckyDrawBoard").transform;
            Transform mission = Player.Find("UIHud/MissionBoard").transform;
            // AlertCount is reset before the two calls; the lucky board with a count of 3 then
            // pulses, and the mission board with 0 shows Aim but does not pulse.
            HudManager.Instance.AlertCount = 0;
            HudManager.Instance.SetHudButtonState(lucky, 3, true);
            HudManager.Instance.SetHudButtonState(mission, 0, true);
            string hud = TestGame.Run("show UIHud");
            Assert.Matches("LuckyDrawBoard\n.*\n.*\n +Count \"3\"\n +Aim", hud);
            Assert.Matches("MissionBoard\n +MissionBtn \\[button\\]\n +Aim", hud);
            Assert.True(lucky.GetComponent<TweenScale>().enabled);
            Assert.False(mission.GetComponent<TweenScale>().enabled);
            HudManager.Instance.SetHudButtonState(lucky, 0, false);
            // A count of 0 with false removes both the Count and the Aim lines and stops the
            // pulse.
            Assert.DoesNotMatch("LuckyDrawBoard\n.*\n.*\n +(Count|Aim)", TestGame.Run("show UIHud"));
            Assert.False(lucky.GetComponent<TweenScale>().enabled);
        });
        Fresh.Run(() =>
        {
            // The mission board reminds with a pulse two days after its last click.
            StartQuiet(Advanced.Replace("}", ", \"MissionBtnLastClickDay\": " + (DateTime.Now.DayOfYear - 3) + "}"));
            Transform mission = Player.Find("UIHud/MissionBoard").transform;
            HudManager.Instance.SetShowItem(true, true, true, false, false, true, true, true);
            TestGame.Run("wait 2");
            // The pulse is set up when the map items are shown, so it is checked after this
            // refresh.
            HudManager.Instance.ShowMapItems();
            TestGame.Run("wait 0.1");
            Assert.True(mission.GetComponent<TweenScale>().enabled);
        });
    }

    [Fact]
    public void HeartBoardShowsCountRefillTimeOrFreeHearts()
    {
        Fresh.Run(() =>
        {
            StartQuiet("{\"HeartCount\": 3}");
            // Three of five hearts shows a refill countdown of 29 or 30 minutes.
            Assert.Matches("HeartNum \"3/5\"\n +HeartTime \"(29|30):[0-5][0-9]\"\n +AddHeartBtn", TestGame.Run("show UIHud"));
            HeartManager.StartFreeHeart(2);
            string hud = TestGame.Run("wait 0.1", "show UIHud");
            // StartFreeHeart(2) shows the HeartLimit sprite with no count and a 01:59:xx timer for
            // two hours.
            Assert.Matches("HeartBtn sprite=HeartLimit\n +HeartNum \"\"\n +HeartTime \"01:59:[0-5][0-9]\"\n +CoinsBoard", hud);
            // The end time is stored as UTC ticks, and one second in the past ends the free hearts
            // at the next refresh.
            DB.SetLong("FreeHeartEnd", GlobalVars.TimeUtcNow.AddSeconds(-1).Ticks);
            HeartManager.HeartCount = 5;
            Assert.Matches("HeartBtn sprite=IconHeart\n +HeartNum \"5/5\"\n +HeartMax\n +AddHeartBtn \\[button\\]", TestGame.Run("wait 0.1", "show UIHud"));
        });
    }
}
