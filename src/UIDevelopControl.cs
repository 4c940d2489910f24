/*
 * Developer panel whose buttons each read one input field and rewrite player progress, map
 * position, currencies, test settings or saved data directly. Most handlers return early on an
 * empty field and clear it after use. The stage handler rewrites every stage's score and stars,
 * saves them to DB, uploads to the cloud and then moves the map. OnShow sets the two toggle
 * buttons' sprites from GlobalVars, and OnHide starts the map FTUE when it is on.
 */
using UnityEngine;

public class UIDevelopControl : UIWindow
{
    Transform m_adTrans;
    TelviDor.AdPlatform m_currentAdPlatform;

    public override void OnCreate()
    {
        base.OnCreate();
        m_adTrans = GetChildComponent<Transform>("AdPanel");

        AddChildComponentMouseClick("CancelBtn", () =>
        {
            LoginState.Instance.ClosePopUpWindow();
        });

        AddChildComponentMouseClick("OKBtn4", () =>
        {
            var stageTxt = GetChildComponent<UIInput>("StageTxt1");
            // Stars are capped at 3 before use, so typing 5 gives each finished stage 3 stars.
            var starNumTxt = GetChildComponent<UIInput>("StarNum");
            // 关卡不能没有
            if (string.IsNullOrEmpty(stageTxt.value))
            {
                return;
            }
            // 星星不能没有
            if (string.IsNullOrEmpty(starNumTxt.value))
            {
                return;
            }

            // 先计算星星
            int star = System.Math.Min(3, starNumTxt.value.ToInt());

            // 过关卡
            int finishStage = stageTxt.value.ToInt() - 1;
            // finishStage is one less than the typed stage, so typing 10 marks 9 stages finished;
            // at 12 or below the three gift guide keys are reset to 4, 0 and 0.
            if (finishStage <= 12)
            {
                DB.SetInt("GiftGuidStage", 4);
                DB.SetInt("GiftGuidProgress", 0);
                DB.SetInt("GetGiftGuidReward", 0);
            }
            // The finished count is clamped to TotalStageCount, and the next stage is unlocked
            // unless all are finished: if TotalStageCount were 300, typing 400 gives 300 finished
            // and 300 available, while typing 10 gives 9 and 10.
            LocalUser.Current.FinishedStageCount = System.Math.Min(CapsConfig.TotalStageCount, finishStage);
            if (LocalUser.Current.FinishedStageCount == CapsConfig.TotalStageCount)
            {
                LocalUser.Current.StageAvailableCount = LocalUser.Current.FinishedStageCount;
            }
            else
            {
                LocalUser.Current.StageAvailableCount = LocalUser.Current.FinishedStageCount + 1;
            }
            // From here finishStage holds the available stage, which the map area lookup and the
            // move below use.
            finishStage = LocalUser.Current.StageAvailableCount;
            // Stages before the finished count get score 99999 and the capped stars; all later
            // ones are zeroed, so progress past the new point is erased.
            for (int i = 0; i < CapsConfig.TotalStageCount; i++)
            {
                if (i < LocalUser.Current.FinishedStageCount)
                {
                    LocalUser.Current.StageScores[i] = 99999;
                    LocalUser.Current.StageStars[i] = star;
                }
                else
                {
                    LocalUser.Current.StageScores[i] = 0;
                    LocalUser.Current.StageStars[i] = 0;
                }
            }
            // The FTUE marker follows the finished count, and the four values below are written to
            // DB so the change persists.
            LocalUser.Current.StageFTUEFinished = LocalUser.Current.FinishedStageCount;
            DB.SetIntArray("StageStars", LocalUser.Current.StageStars);
            DB.SetIntArray("StageScores", LocalUser.Current.StageScores);
            DB.SetInt("StageAvailableCount", LocalUser.Current.StageAvailableCount);
            DB.SetInt("FinishedStageCount", LocalUser.Current.FinishedStageCount);

            // 地图更新表现
            GlobalVars.CurStageNum = LocalUser.Current.StageAvailableCount;
            // Custom data on the cloud user is cleared before the upload.
            CloudLoginManager.Instance.CurrentUser.ClearCustomerData();
            CloudLoginManager.Instance.UploadUserData();

            // The area index comes from the available stage; achievements are refreshed against
            // the new counts before the map switches and moves.
            int index = MapController.Instance.GetMapAreaIndex(finishStage);
            ArchivementManager.Instance.RefreshArchivement();
            MapController.Instance.ChangeMapArea(index, true);
            MapController.Instance.MoveToStage(finishStage);

            // 关闭界面
            stageTxt.value = string.Empty;
            LoginState.Instance.ClosePopUpWindow();
        });

        AddChildComponentMouseClick("OKBtn1", () =>
        {
            var input = GetChildComponent<UIInput>("StageTxt");
            if (string.IsNullOrEmpty(input.value))
            {
                return;
            }

            // 切换区域
            int area = input.value.ToInt();
            // The area is clamped to 1 through areaCount, where areaCount drops any remainder of
            // TotalStageCount divided by StagesPerArea.
            if (area <= 1)
            {
                area = 1;
            }
            int areaCount = CapsConfig.TotalStageCount / CapsConfig.StagesPerArea;
            if (areaCount < area)
            {
                area = areaCount;
            }
            // The map takes a zero-based area index and moves to the area's first stage: with 15
            // stages per area, area 3 gives index 2 and stage 31.
            MapController.Instance.ChangeMapArea(area - 1, true);
            MapController.Instance.MoveToStage((area - 1) * CapsConfig.StagesPerArea + 1);
        });
        AddChildComponentMouseClick("OKBtn2", () =>
        {
            var input = GetChildComponent<UIInput>("GoldTxt");
            if (string.IsNullOrEmpty(input.value))
            {
                return;
            }

            // The typed amount is added as is, with no clamp here, and the field is cleared.
            PaymentManager.GetInstance().AddCoins(input.value.ToInt());
            input.value = string.Empty;
        });
        AddChildComponentMouseClick("OKBtn3", () =>
        {
            var input = GetChildComponent<UIInput>("PetPointTxt");
            if (string.IsNullOrEmpty(input.value))
            {
                return;
            }

            PetManager.Singleton.AddPetPoint(input.value.ToInt());
            input.value = string.Empty;
        });
        AddChildComponentMouseClick("OKBtn5", () =>
        {
            var input = GetChildComponent<UIInput>("HardScoreTxt");
            if (string.IsNullOrEmpty(input.value))
            {
                return;
            }

            // The hard score is typed as a whole number and saved as a float.
            LocalUser.Current.HardScore = input.value.ToInt();
            DB.SetFloat("HardScore", LocalUser.Current.HardScore);
            input.value = string.Empty;
        });
        AddChildComponentMouseClick("OKBtn6", () =>
        {
            var input = GetChildComponent<UIInput>("AdSpaceTxt");
            if (string.IsNullOrEmpty(input.value))
            {
                return;
            }
            // The ad interval is only set in GlobalVars; unlike the hard score it is not written
            // to DB.
            GlobalVars.ShowFullScreenADInterval = input.value.ToInt();
            input.value = string.Empty;
        });

        AddChildComponentMouseClick("TestABtn", () =>
        {
            // Both test buttons set the AB test value and stage load mode, save the AB test value,
            // then rebuild and reload the current stage data before closing.
            GlobalVars.ABTest = (int)StageCreateType.Default;
            DB.SetInt("ABTest", GlobalVars.ABTest);
            GlobalVars.StageMode = EditStageLoadMode.Normal;
            GlobalVars.CurStageData = StageData.CreateStageData();
            GlobalVars.CurStageData.LoadCurrentStage();
            LoginState.Instance.ClosePopUpWindow();
        });
        AddChildComponentMouseClick("TestBBtn", () =>
        {
            GlobalVars.ABTest = (int)StageCreateType.AddRainbow;
            GlobalVars.StageMode = EditStageLoadMode.TestB;
            DB.SetInt("ABTest", GlobalVars.ABTest);
            GlobalVars.CurStageData = StageData.CreateStageData();
            GlobalVars.CurStageData.LoadCurrentStage();
            LoginState.Instance.ClosePopUpWindow();
        });
        AddChildComponentMouseClick("FtueOpen", () =>
        {
            // The button sprite follows the new FTUE value.
            GlobalVars.UseFTUE = !GlobalVars.UseFTUE;
            if (GlobalVars.UseFTUE)
            {
                GetChildComponent<UIButton>("FtueOpen").normalSprite = "Radio_Open";
            }
            else
            {
                GetChildComponent<UIButton>("FtueOpen").normalSprite = "Radio_Close";
            }
        });

        AddChildComponentMouseClick("OKBtn7", () =>
        {
            var missionTxt = GetChildComponent<UIInput>("MissionTxt");
            int missionId = missionTxt.value.ToInt();
            MissionManager.Instance.ChangeMission(missionId);
        });
        AddChildComponentMouseClick("ClearDataBtn", () =>
        {
            // The first callback only closes the panel; the second clears the cloud user and, once
            // that completes, deletes and saves the local DB and quits.
            UIMessageBox.ShowConfirm("clear your server progress?", true, () =>
            {
                LoginState.Instance.ClosePopUpWindow();
            }, () =>
            {
                CloudStore.Instance.CurrentUser.Clear(() =>
                {
                    DB.DeleteAll();
                    DB.Save();
                    Application.Quit();
                });
            });
        });
        AddChildComponentMouseClick("OKBtn8", () =>
        {
            var input = GetChildComponent<UIInput>("ChallengeDay");
            System.DateTime dt = System.DateTime.MinValue;
            // An unparsable date does nothing; a valid one only logs the challenge stage string
            // for that date.
            if (System.DateTime.TryParse(input.value, out dt))
            {
                Debug.Log(ChallengeManager.GetChallengeStageStr(dt));
            }
        });

        AddChildComponentMouseClick("OpenAutoJumpBtn", () =>
        {
            GlobalVars.AutoJumpStage = !GlobalVars.AutoJumpStage;
            if (GlobalVars.AutoJumpStage)
            {
                GetChildComponent<UIButton>("OpenAutoJumpBtn").normalSprite = "switch-on";
            }
            else
            {
                GetChildComponent<UIButton>("OpenAutoJumpBtn").normalSprite = "switch-off";
            }
        });
    }

    public override void OnShow()
    {
        // Sprites are set from GlobalVars each time the panel shows, so they match the current
        // values rather than the last click.
        base.OnShow();
        if (GlobalVars.UseFTUE)
        {
            GetChildComponent<UIButton>("FtueOpen").normalSprite = "Radio_Open";
        }
        else
        {
            GetChildComponent<UIButton>("FtueOpen").normalSprite = "Radio_Close";
        }

        if (GlobalVars.AutoJumpStage)
        {
            GetChildComponent<UIButton>("OpenAutoJumpBtn").normalSprite = "switch-on";
        }
        else
        {
            GetChildComponent<UIButton>("OpenAutoJumpBtn").normalSprite = "switch-off";
        }
    }

    public override void OnHide()
    {
        base.OnHide();
        // Turning FTUE on here takes effect when the panel hides, by starting the map FTUE.
        if (GlobalVars.UseFTUE)
        {
            MapController.Instance.StartMapFtue();
        }
    }
}
