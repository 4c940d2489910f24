/*
 * Holds project-wide static settings that other code reads directly. Field initializers supply the
 * defaults. InitVersionCode picks the version fields for the current skin, and Init overwrites the
 * stage thresholds and appends guide rewards from a config. InitBuildConfig parses comma-separated
 * lists into the coin arrays and into the map area end positions stored on CapsConfig. Until
 * InitBuildConfig finds their values, CoinBase and CoinExtra stay null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CustomConfig
{
    public static string ProjectCode = "ComeOnCooky";
    public static float LukyDrawStartSpeed = 800;
    public static float LuckyDrawAccelerate = -80;
    public static int OpenLuckyDrawStage = 25;
    public static int OpenGiftStage = 0;
    /// <summary>
    /// This is the only readonly setting, while Init overwrites several of the others at run time.
    /// </summary>
    public static readonly string BeeEatEffect = "MilkPotbrokenEffect";
    public static int DrawCoin = 35;
    //第几关失败可以提供看视频的接口
    public static int OpenFailWatchVideoStage = 0;

    /// <summary>
    /// Init only appends to this list, so calling Init twice duplicates every reward.
    /// </summary>
    public static List<GameRewards> GuideRewards = new List<GameRewards>();


    public static int[] CoinBase;
    public static int[] CoinExtra;
    /// <summary>
    /// Sets clientVersionNumber, VersionString and GAVersion together for the current skin, and a
    /// skin with no branch leaves all three unchanged. Some skins store a dotted VersionString,
    /// while others store the same digits as clientVersionNumber.
    /// </summary>
    public static void InitVersionCode()
    {
        if (GameEnviroment.Instance.CurSkin == SkinName.ComeOnCooky)
        {
            GameEnviroment.Instance.clientVersionNumber = 823189;
            GameEnviroment.Instance.VersionString = "823189";
            GameEnviroment.Instance.GAVersion = "8.2.3189";
        }
        else if (GameEnviroment.Instance.CurSkin == SkinName.CandyWorld)
        {
            // The CandyWorld values depend on the editor channel: GooglePlay gets one set and
            // every other channel gets the other.
            if (GameEnviroment.Instance.EditorChannel == Channel.GooglePlay)
            {
                GameEnviroment.Instance.clientVersionNumber = 8200000;
                GameEnviroment.Instance.VersionString = "8200000";
                GameEnviroment.Instance.GAVersion = "8.20.0000";
            }
            else
            {
                GameEnviroment.Instance.clientVersionNumber = 1003115;
                GameEnviroment.Instance.VersionString = "1003115";
                GameEnviroment.Instance.GAVersion = "1.0.3115";
            }
        }
        else if (GameEnviroment.Instance.CurSkin == SkinName.FishCrush)
        {
            GameEnviroment.Instance.clientVersionNumber = 782000;
            GameEnviroment.Instance.VersionString = "782000";
            GameEnviroment.Instance.GAVersion = "7.8.2000";
        }
        else if (GameEnviroment.Instance.CurSkin == SkinName.CookieBlast)
        {
            GameEnviroment.Instance.clientVersionNumber = 190000;
            GameEnviroment.Instance.VersionString = "190000";
            GameEnviroment.Instance.GAVersion = "1.9.0000";
        }
        else if (GameEnviroment.Instance.CurSkin == SkinName.DessertCrush)
        {
            GameEnviroment.Instance.clientVersionNumber = 797;
            GameEnviroment.Instance.VersionString = "797";
            GameEnviroment.Instance.GAVersion = "7.9.7";
        }
        else if (GameEnviroment.Instance.CurSkin == SkinName.JewelMania)
        {
            GameEnviroment.Instance.clientVersionNumber = 300000;
            GameEnviroment.Instance.VersionString = "300000";
            GameEnviroment.Instance.GAVersion = "3.0.0000";
        }
        else if (GameEnviroment.Instance.CurSkin == SkinName.CandyMania)
        {
            // CandyMania and FarmCrush receive identical values.
            GameEnviroment.Instance.clientVersionNumber = 140;
            GameEnviroment.Instance.VersionString = "1.4.0";
            GameEnviroment.Instance.GAVersion = "1.4.0";
        }
        else if (GameEnviroment.Instance.CurSkin == SkinName.FarmCrush)
        {
            GameEnviroment.Instance.clientVersionNumber = 140;
            GameEnviroment.Instance.VersionString = "1.4.0";
            GameEnviroment.Instance.GAVersion = "1.4.0";
        }
        else if (GameEnviroment.Instance.CurSkin == SkinName.JellyJam)
        {
            GameEnviroment.Instance.clientVersionNumber = 123;
            GameEnviroment.Instance.VersionString = "123";
            GameEnviroment.Instance.GAVersion = "1.2.3";
        }
        else if (GameEnviroment.Instance.CurSkin == SkinName.FruitBlast)
        {
            GameEnviroment.Instance.clientVersionNumber = 122;
            GameEnviroment.Instance.VersionString = "1.2.2";
            GameEnviroment.Instance.GAVersion = "1.2.2";
        }
        else if (GameEnviroment.Instance.CurSkin == SkinName.JewelCrush)
        {
            GameEnviroment.Instance.clientVersionNumber = 800;
            GameEnviroment.Instance.VersionString = "8.0.0";
            GameEnviroment.Instance.GAVersion = "8.0.0";
        }
    }

    /// <summary>
    /// Reads the keys GuideRewards, OpenLuckyDrawStage, OpenGiftStage and OpenFailWatchVideoStage
    /// from the given config.
    /// </summary>
    public static void Init(ConfigOperator config)
    {
        // Entries are separated by | and empty ones are dropped, so a|b|| yields two reward
        // entries and an empty value yields none.
        var guideDatas = config.GetStringValue("GuideRewards").Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < guideDatas.Length; i++)
        {
            GuideRewards.Add(CapsConfig.TranslateStrToRewards(guideDatas[i]));
        }
        // These three reads replace the initializer defaults with the config values.
        OpenLuckyDrawStage = config.GetIntValue("OpenLuckyDrawStage");
        OpenGiftStage = config.GetIntValue("OpenGiftStage");
        OpenFailWatchVideoStage = config.GetIntValue("OpenFailWatchVideoStage");
    }

    public static void InitBuildConfig(ConfigOperator config)
    {
        string coinBaseStr = config.GetStringValue("CoinBase");
        // An empty or null value skips parsing and leaves CoinBase as it was. Otherwise 10,20,30
        // becomes {10, 20, 30}, and empty items between commas are kept and still passed to
        // TypeExtend.ToInt.
        if (!string.IsNullOrEmpty(coinBaseStr))
        {
            string[] values = coinBaseStr.Split(',');
            CoinBase = new int[values.Length];
            for (int i = 0; i < CoinBase.Length; i++)
            {
                CoinBase[i] = TypeExtend.ToInt(values[i]);
            }
        }

        // Follows the same rule as CoinBase, and the two arrays are parsed independently, so their
        // lengths can differ.
        string coinExtraStr = config.GetStringValue("CoinExtra");
        if (!string.IsNullOrEmpty(coinExtraStr))
        {
            string[] values = coinExtraStr.Split(',');
            CoinExtra = new int[values.Length];
            for (int i = 0; i < CoinExtra.Length; i++)
            {
                CoinExtra[i] = TypeExtend.ToInt(values[i]);
            }
        }

        string endPosZStr = config.GetStringValue("MapAreaEndPosZ");
        // Each entry must be readable by Convert.ToSingle, such as 12.5 or -3, and the new array
        // replaces CapsConfig.MapAreaEndPoszArray before any entry is parsed.
        if (!string.IsNullOrEmpty(endPosZStr))
        {
            string[] values = endPosZStr.Split(',');
            CapsConfig.MapAreaEndPoszArray = new float[values.Length];
            for (int i = 0; i < CapsConfig.MapAreaEndPoszArray.Length; i++)
            {
                // Read in the invariant culture: the config's decimal separator is a period
                // whatever the device locale.
                CapsConfig.MapAreaEndPoszArray[i] = Convert.ToSingle(values[i], System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}
