/*
 * Drives the riddle screen for the current stage: a reward box is gated behind three sub-level
 * buttons, with state read from RiddleManager and progress from LocalUser. OnCreate binds the
 * child widgets and registers OnPassCurrentLevel, which records the just-passed sub-level in
 * m_passedLevel. OnShow resets the tweens and calls Refresh, which picks the board, buttons, hint
 * and box art from the stage's LevelState. Refresh compares the new state with m_state, the state
 * seen on the previous refresh, to decide whether to slide in the open-box controls. While the box
 * is OPENING, OnUpdate ticks the countdown and refreshes once it reaches zero.
 */
using UnityEngine;
public class UIRiddle : UIWindow
{
	public override UIWindowManager.Anchor GetDefaultAnchor() { return UIWindowManager.Anchor.Top; }

	public override void OnCreate()
	{
		base.OnCreate();

        // Scales the whole window by screen height against a 1136-unit reference, so a
        // 568-pixel-high screen gives a scale of 0.5.
        float scale = BaseApplication.BaseSingleton.Height / 1136f;
        mUIObject.transform.localScale = new Vector3(scale, scale, scale);

        for (int i = 0; i < 3; i++)
        {
            // Children are looked up by 1-based names, so index 0 maps to "Stage1Btn", "Passed1",
            // "PassedStar1" and "Stage1Trans".
            m_stageBtn[i] = this.GetChildComponent<UIButton>("Stage" + (i + 1) + "Btn");
            m_stageBtn[i].isEnabled = false;
            // Copies the loop variable so each click lambda captures its own index. A C# for-loop
            // variable is shared across iterations, so capturing i directly would make every
            // button see 3.
            int index = i;
            m_stageBtn[i].gameObject.AddChildComponentMouseClick(() => { OnStageBtn(index); });

            m_passedStages[i] = this.GetChildComponent<UIButton>("Passed" + (i + 1));
            m_passedStars[i] = this.GetChildComponent<UISprite>("PassedStar" + (i + 1));
            // Saves each star's authored scale so it can be put back after Refresh calls
            // MakePixelPerfect on the star.
            m_passedStarsScale[i] = m_passedStars[i].transform.localScale;
            m_passedStages[i].gameObject.AddChildComponentMouseClick(() => { OnStageBtn(index); });

            // The position and scale tweens sit on the same "StageNTrans" child, and
            // StartStageAnim plays them together.
            m_tpBtns[i] = this.GetChildComponent<TweenPosition>("Stage" + (i + 1) + "Trans");
            m_tsBtns[i] = this.GetChildComponent<TweenScale>("Stage" + (i + 1) + "Trans");
        }
        m_openBoxBtn = this.GetChildComponent<UIButton>("OpenBoxBtn");
        m_progressImg = this.GetChildComponent<UISprite>("Progress");
        m_progressTxt = this.GetChildComponent<UILabel>("ProgressTxt");
        m_hintTxt = this.GetChildComponent<UILabel>("Hint");
        m_titleTxt = this.GetChildComponent<UILabel>("HeadTitle");
        m_openBoxTimeTxt = this.GetChildComponent<TimeNumber>("OpenBoxTimeTxt");
        m_boxLight = this.GetChildComponent<Transform>("BoxLight");

        m_openBoard = this.GetChildComponent<Transform>("OpenBoard");
        m_getBoard = this.GetChildComponent<Transform>("GetBoard");
        m_openingBoard = this.GetChildComponent<Transform>("OpeningBoard");
        m_boxTopBg = this.GetChildComponent<UISprite>("BoxTopBg");
        m_boxBottomBg = this.GetChildComponent<UISprite>("BoxBottomBg");
        m_stageButtonsTrans = this.GetChildComponent<Transform>("StageButtons");
        m_passedStagesTrans = this.GetChildComponent<Transform>("PassedStages");
        m_timeImg = this.GetChildComponent<UISprite>("ProgressTime");
        m_boxEmptyImg = this.GetChildComponent<UISprite>("BoxEmptyImg");

        m_ftuePointer = this.GetChildComponent<Transform>("FTUEPointer");
        m_obtainItem = this.GetChildComponent<Transform>("ObtainItem");

        m_openBoxAnim = this.GetChildComponent<TweenPosition>("OpenBoxAnim");
        m_openBoxBtnAnim = this.GetChildComponent<TweenPosition>("OpenBoxBtn");
        m_reduceTimeBtnAnim = this.GetChildComponent<TweenPosition>("ReduceTimeBtn");
        m_countDownEffect = this.GetChildComponent<Transform>("CountDownEffect");

        AddChildComponentMouseClick("CloseBtn", OnClose);
        AddChildComponentMouseClick("OpenBoxBtn", OnOpenBox);
        AddChildComponentMouseClick("GetRewardBtn", OnGetReward);
        AddChildComponentMouseClick("ReduceTimeBtn", OnReduceTime);
        m_uiBottom = UIWindowManager.Singleton.GetUIWindow<UIRiddleBottom>();

        // Assigns rather than adds the callback, so this window replaces any earlier handler. The
        // sub-level it receives is 1-based, matching EnterSubLevel(index + 1).
        RiddleManager.Singleton.OnPassCurrentLevel = OnPassCurrentLevel;
    }

	public override void OnShow()
	{
		base.OnShow();
        // -1 means no sub-level was just passed, so this is a fresh entry. RefreshFirstIn then
        // snaps the open-box controls into place without animating.
        if (m_passedLevel == -1)
        {
            RefreshFirstIn();
        }

        m_obtainItem.gameObject.SetActive(false);
        m_countDownEffect.gameObject.SetActive(false);

        // Rewinds and disables every stage tween so the buttons start at their initial pose and
        // only StartStageAnim plays them.
        for (int i = 0; i < 3; i++)
        {
            m_tpBtns[i].ResetToBeginning();
            m_tsBtns[i].ResetToBeginning();

            m_tpBtns[i].enabled = false;
            m_tsBtns[i].enabled = false;
        }

		GlobalVars.CurAppFlow = TAppFlow.RiddleScreen;

        if (MapController.Instance != null)
        {
            MapController.Instance.OpenFog(false, false);
        }

        m_uiBottom.ShowWindow();

        if(HudManager.Instance != null)
            HudManager.Instance.HideAllItem(false);

        // Runs after m_uiBottom is shown because Refresh calls m_uiBottom.RefreshStar.
        Refresh();

        m_uiBottom.ShowDark(false);
    }

	public override void OnHide()
    {
		base.OnHide();

        m_uiBottom.HideWindow(true);

        // Clears any pending passed sub-level, so the next OnShow counts as a fresh entry and
        // calls RefreshFirstIn.
        m_passedLevel = -1;

		GlobalVars.CurAppFlow = TAppFlow.Map;

		MapController.Instance.Show();

		HudManager.Instance.ShowMapItems();
    }

	public override void OnUpdate()
    {
		base.OnUpdate();

        // m_isUpdateTime is set by Refresh only while the box is OPENING. Once the countdown
        // reaches zero, Refresh recomputes the state, which clears the flag unless the manager
        // still reports OPENING.
        if(m_isUpdateTime)
        {
            int time = RiddleManager.Singleton.GetCountDownLeftTime();
            m_openBoxTimeTxt.SetSecond(time);
            if (time <= 0)
            {
                Refresh();
            }
        }
    }

    private void OnClose()
    {
        HideWindow(true);
    }

    /// <summary>
    /// index is 0-based, while the manager's sub-level numbers are index + 1.
    /// </summary>
    void OnStageBtn(int index)
    {
        RiddleManager.Singleton.EnterSubLevel(index + 1);

        // In test mode the sub-level is passed immediately instead of opening the stage-info
        // pop-up. RiddleStars holds three entries per stage, so stage 2 with button index 1 reads
        // position (2-1)*3+1 = 4.
        if (RiddleManager.Singleton.IsTestMode())
        {
            int curStage = RiddleManager.Singleton.CurStageNum;
            int pos = (curStage - 1) * 3 + index;
            RiddleManager.Singleton.PassCurrentSubLevel(LocalUser.Current.RiddleStars[pos] + 10, 99999);
            Refresh();
            return;
        }

        // Darkens the bottom window before either pop-up. With zero hearts, the out-of-hearts
        // window opens instead of stage info, with ClickedStageNumber set to -1.
        m_uiBottom.ShowDark(true);
        if(HeartManager.HeartCount==0)
        {
            UINoMoreHearts.ClickedStageNumber = -1;
            BaseApplication.BaseSingleton.mCurGameState.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UINoMoreHearts>());
            return;
        }
        
        UIStageInfo ui = UIWindowManager.Singleton.GetUIWindow<UIStageInfo>();
        LoginState.Instance.PopUpWindow(ui);
    }

    void OnOpenBox()
    {
        // Refresh and the countdown effect run only when OpenCurrentBox reports success.
        bool result = RiddleManager.Singleton.OpenCurrentBox();
        if(result)
        {
            Refresh();
            OpenBoxEffect();
        }
    }

    void OnGetReward()
    {
        // The reward window is created anew with CreateWindow, unlike the other pop-ups here,
        // which are fetched with GetUIWindow.
        UIUnlockItem ui = UIWindowManager.Singleton.CreateWindow<UIUnlockItem>();
        ui.SetRewards(RiddleManager.Singleton.GetNextBoxRewards());
        Refresh();
        LoginState.Instance.PopUpSubWindow(ui);
    }

    void OnReduceTime()
    {
        m_uiBottom.ShowDark(true);
        LoginState.Instance.PopUpSubWindow(UIWindowManager.Singleton.GetUIWindow<UIRiddleReduceTime>());
    }

    /// <summary>
    /// Stores the current state in m_state so the next Refresh sees no transition and does not
    /// replay the slide-in. The controls sit at their end positions for CAN_OPEN or OPENING, and at
    /// their start positions otherwise.
    /// </summary>
    void RefreshFirstIn()
    {
        int curStage = RiddleManager.Singleton.CurStageNum;
        m_state = RiddleManager.Singleton.GetLevelState(curStage);

        if (m_state == RiddleManager.LevelState.CAN_OPEN || m_state == RiddleManager.LevelState.OPENING)
        {
            SetButtonAnimState(true);
        }
        else
        {
            SetButtonAnimState(false);
        }
    }

    /// <summary>
    /// Stops the three open-box tweens, rewinds them forward, then snaps each transform to the
    /// tween's to (isEnd) or from value. This leaves a static pose that PlayButtonAnim can animate
    /// from.
    /// </summary>
    void SetButtonAnimState(bool isEnd)
    {
        m_openBoxAnim.enabled = false;
        m_openBoxBtnAnim.enabled = false;
        m_reduceTimeBtnAnim.enabled = false;

        m_openBoxAnim.direction = AnimationOrTween.Direction.Forward;
        m_openBoxAnim.ResetToBeginning();
        m_openBoxBtnAnim.direction = AnimationOrTween.Direction.Forward;
        m_openBoxBtnAnim.ResetToBeginning();
        m_reduceTimeBtnAnim.direction = AnimationOrTween.Direction.Forward;
        m_reduceTimeBtnAnim.ResetToBeginning();

        if (isEnd)
        {
            m_openBoxAnim.transform.localPosition = m_openBoxAnim.to;
            m_openBoxBtnAnim.transform.localPosition = m_openBoxBtnAnim.to;
            m_reduceTimeBtnAnim.transform.localPosition = m_reduceTimeBtnAnim.to;
        }
        else
        {
            m_openBoxAnim.transform.localPosition = m_openBoxAnim.from;
            m_openBoxBtnAnim.transform.localPosition = m_openBoxBtnAnim.from;
            m_reduceTimeBtnAnim.transform.localPosition = m_reduceTimeBtnAnim.from;
        }
    }

    public void RefreshButtonState()
    {
        // RiddleProgress holds, per stage, the count of sub-levels passed, hence CurStageNum - 1.
        // Values 0 to 2 point at a button; 3 or more show no pointer.
        int lastStageProgress = LocalUser.Current.RiddleProgress[RiddleManager.Singleton.CurStageNum - 1];
        if (lastStageProgress >= 0 && lastStageProgress < m_stageBtn.Length)
        {
            // Passing false shows the pointer even while the FTUE window is visible.
            StageButtonGuild(m_stageBtn[lastStageProgress], false);
        }
    }

    public void Refresh()
    {
        if(RiddleManager.Singleton == null)
        {
            Debug.LogError("RiddleManager.Singleton == null");
            return;
        }
        // Hidden first; StageButtonGuild or RefreshOpenGuild may show it again further down.
        m_ftuePointer.gameObject.SetActive(false);

        int curStage = RiddleManager.Singleton.CurStageNum;
        RiddleManager.LevelState state = RiddleManager.Singleton.GetLevelState(curStage);

        // All three boards are hidden, then at most one is turned back on.
        m_openingBoard.gameObject.SetActive(false);
        m_openBoard.gameObject.SetActive(false);
        m_getBoard.gameObject.SetActive(false);

        if (state == RiddleManager.LevelState.CAN_OPEN)
        {
            m_openBoxBtn.defaultColor = UnityEngine.Color.white;
        }
        else
        {
            m_openBoxBtn.defaultColor = NGUIMath.HexToColor(0x7F7F7FFF);
        }

        // Relies on the enum's declared order: any state valued at or below CAN_OPEN shows the
        // open board. OPENING and CAN_GET show their own boards, and other states show none.
        if ((int)state <= (int)RiddleManager.LevelState.CAN_OPEN)
        {
            m_openBoard.gameObject.SetActive(true);
        }
        else if(state == RiddleManager.LevelState.OPENING)
        {
            m_openingBoard.gameObject.SetActive(true);
        }
        else if(state == RiddleManager.LevelState.CAN_GET)
        {
            m_getBoard.gameObject.SetActive(true);
        }

        if(state == RiddleManager.LevelState.CAN_OPEN || state == RiddleManager.LevelState.OPENING)
        {
            m_stageButtonsTrans.LocalPositionY(0);
            m_passedStagesTrans.LocalPositionY(0);
            ShowPassedLight(true);
        }
        else if(state == RiddleManager.LevelState.EMPTY)
        {
            // With an empty box, both button rows move up by 65 units and the passed-stage lights
            // go out.
            m_stageButtonsTrans.LocalPositionY(65);
            m_passedStagesTrans.LocalPositionY(65);
            ShowPassedLight(false);
        }
        else
        {
            m_stageButtonsTrans.LocalPositionY(0);
            m_passedStagesTrans.LocalPositionY(0);
            ShowPassedLight(true);
        }

        // Set only on a fresh entry. After a pass, the light stays as it is until PlayButtonAnim's
        // finish handler turns it on. By enum order it is lit from CAN_OPEN up to, but not
        // including, COMPLETE.
        if(m_passedLevel == -1)
        {
            m_boxLight.gameObject.SetActive((int)state >= (int)RiddleManager.LevelState.CAN_OPEN &&
                (int)state < (int)RiddleManager.LevelState.COMPLETE);
        }
            
        m_boxTopBg.gameObject.SetActive(state != RiddleManager.LevelState.CAN_GET && state != RiddleManager.LevelState.EMPTY);
        m_boxBottomBg.gameObject.SetActive(state != RiddleManager.LevelState.EMPTY);
        m_boxEmptyImg.gameObject.SetActive(state == RiddleManager.LevelState.EMPTY);
        // When the reward can be collected, both stage rows are hidden.
        bool show = (state != RiddleManager.LevelState.CAN_GET);
        m_stageButtonsTrans.gameObject.SetActive(show);
        m_passedStagesTrans.gameObject.SetActive(show);

        bool isStart = false;
        for (int i = 0; i < m_stageBtn.Length; i++)
        {
            // The just-passed sub-level keeps its active button while its tween plays.
            // StartStageAnim swaps it for the passed version after the tween's duration.
            if (m_passedLevel != -1 && m_passedLevel - 1 == i)
            {
                m_stageBtn[i].gameObject.SetActive(true);
                m_passedStages[i].gameObject.SetActive(false);

                // isStart becomes true only when this refresh is the transition into CAN_OPEN. The
                // slide-in then waits until the stage tween ends instead of playing at once.
                if(m_state != RiddleManager.LevelState.CAN_OPEN && state == RiddleManager.LevelState.CAN_OPEN)
                {
                    //解锁的时候会进此条件
                    isStart = true;
                }
                StartStageAnim(i, isStart);
            }
            else
            {
                // Progress above i means sub-level i is passed, equal means it is the current
                // playable one and gets the pointer, and below means it is locked. For example,
                // with progress 1, button 0 shows as passed, 1 is enabled and 2 is disabled.
                if (LocalUser.Current.RiddleProgress[curStage - 1] > i)
                {
                    m_stageBtn[i].gameObject.SetActive(false);
                    m_passedStages[i].gameObject.SetActive(true);
                }
                else if (LocalUser.Current.RiddleProgress[curStage - 1] == i)
                {
                    m_stageBtn[i].gameObject.SetActive(true);
                    m_stageBtn[i].isEnabled = true;
                    m_passedStages[i].gameObject.SetActive(false);
                    StageButtonGuild(m_stageBtn[i]);
                }
                else
                {
                    m_stageBtn[i].gameObject.SetActive(true);
                    m_stageBtn[i].isEnabled = false;
                    m_passedStages[i].gameObject.SetActive(false);
                }
            }
        }

        // Entering CAN_OPEN with no stage tween pending plays the slide-in now. Any state other
        // than CAN_OPEN or OPENING snaps the controls back to their start positions. Staying in
        // CAN_OPEN or OPENING leaves them where they are.
        if (!isStart && m_state != RiddleManager.LevelState.CAN_OPEN && state == RiddleManager.LevelState.CAN_OPEN)
        {
            SetButtonAnimState(false);
            PlayButtonAnim();
        }
        else if(state != RiddleManager.LevelState.CAN_OPEN && state != RiddleManager.LevelState.OPENING)
        {
            SetButtonAnimState(false);
        }

        int star = LocalUser.Current.TotalStar;
        int total = RiddleManager.Singleton.GetTotalStar();
        // Collected stars over the maximum: 12 of 36 gives a fill of 0.333 and the text "12/36".
        m_progressImg.fillAmount = (float)star / (float)total;
        m_progressTxt.text = string.Format("{0}/{1}", star, total);

        // The "Riddle" string takes one placeholder, which gets the stage in Chinese numerals for
        // Chinese and as a plain number otherwise.
        if (GameEnviroment.Instance.CurLanguage == Language.Chinese)
        {
            m_titleTxt.text = string.Format(Localization.Get("Riddle"), StringHelper.GetChineseNumber(curStage));
        }
        else
        {
            m_titleTxt.text = string.Format(Localization.Get("Riddle"), curStage);
        }
        // Hints are chosen in priority order: third sub-level not yet starred, then total stars
        // short of the maximum, then the box state.
        if (RiddleManager.Singleton.GetCurStageStar(3) == 0)
        {
            m_hintTxt.text = Localization.Get("UIRiddleHint");
        }
        else if (star < total)
        {
            m_hintTxt.text = Localization.Get("UIRiddleHint2");
        }
        else if (state == RiddleManager.LevelState.OPENING)
        {
            m_hintTxt.text = Localization.Get("UIRiddleHint3");
        }
        else if (state == RiddleManager.LevelState.CAN_OPEN)
        {
            m_hintTxt.text = Localization.Get("UIRiddleHint4");
        }
        else if (state == RiddleManager.LevelState.CAN_GET)
        {
            m_hintTxt.text = Localization.Get("UIRiddleHint5");
        }
        else
        {
            m_hintTxt.text = Localization.Get("UIRiddleHint6");
        }

        RiddleManager.RiddleBoxType type = RiddleManager.Singleton.GetCurrentBoxType();
        // Sprite names are built from the RiddleBoxType member name, so each member needs matching
        // "Box_head_" and "Box_body_" sprites.
        m_boxTopBg.spriteName = "Box_head_" + type.ToString();
        m_boxBottomBg.spriteName = "Box_body_" + type.ToString();

        m_isUpdateTime = false;
        if (state == RiddleManager.LevelState.OPENING)
        {
            m_isUpdateTime = true;
            // Remaining time over total time: 300 of 1200 seconds left gives a fill of 0.25.
            m_timeImg.fillAmount = (float)RiddleManager.Singleton.GetCountDownLeftTime() / (float)RiddleManager.Singleton.GetCurStageTotalCountDown();
        }

        m_uiBottom.RefreshStar();

        // Each star sprite name carries that sub-level's star count, so 2 stars on sub-level 1
        // gives "Box_Key3_2h". Zero stars hides the sprite.
        if (RiddleManager.Singleton.GetCurStageStar(1) == 0)
        {
            m_passedStars[0].gameObject.SetActive(false);
        }
        else
        {
            m_passedStars[0].gameObject.SetActive(true);
            m_passedStars[0].spriteName = string.Format("Box_Key3_{0}h", RiddleManager.Singleton.GetCurStageStar(1));
        }

        if (RiddleManager.Singleton.GetCurStageStar(2) == 0)
        {
            m_passedStars[1].gameObject.SetActive(false);
        }
        else
        {
            m_passedStars[1].gameObject.SetActive(true);
            m_passedStars[1].spriteName = string.Format("box_key2_{0}h", RiddleManager.Singleton.GetCurStageStar(2));
        }

        if (RiddleManager.Singleton.GetCurStageStar(3) == 0)
        {
            m_passedStars[2].gameObject.SetActive(false);
        }
        else
        {
            m_passedStars[2].gameObject.SetActive(true);
            m_passedStars[2].spriteName = string.Format("Box_Key3_{0}h", RiddleManager.Singleton.GetCurStageStar(3));
        }
        // MakePixelPerfect resizes each sprite to its new image, then the scale saved in OnCreate
        // is put back.
        for (int i = 0; i < m_passedStars.Length; i++)
        {
            m_passedStars[i].MakePixelPerfect();
            m_passedStars[i].transform.localScale = m_passedStarsScale[i];
        }
        RefreshOpenGuild(state);
        // Saved last so the next Refresh can detect a transition into CAN_OPEN.
        m_state = state;
    }

    /// <summary>
    /// Static, so other windows can toggle the bottom window's dark layer without holding a
    /// reference to this window.
    /// </summary>
    public static void Back()
    {
        UIRiddleBottom ui = UIWindowManager.Singleton.GetUIWindow<UIRiddleBottom>();
        ui.ShowDark(false);
    }

    public static void DarkScreen()
    {
        UIRiddleBottom ui = UIWindowManager.Singleton.GetUIWindow<UIRiddleBottom>();
        ui.ShowDark(true);
    }

    /// <summary>
    /// Only records the sub-level; the animation runs in the next Refresh, which must happen while
    /// m_passedLevel is still set.
    /// </summary>
    void OnPassCurrentLevel(int subLevel)
    {
        m_passedLevel = subLevel;
    }

    /// <summary>
    /// Plays both tweens, then after the position tween's duration rewinds them, swaps in the
    /// passed button and clears m_passedLevel. If this pass unlocked the box, it also starts the
    /// slide-in.
    /// </summary>
    void StartStageAnim(int index, bool isOpenBox)
    {
        m_tpBtns[index].enabled = true;
        m_tsBtns[index].enabled = true;
        Timer.AddDelayFunc(m_tpBtns[index].duration, ()=>
        {
            m_tpBtns[index].ResetToBeginning();
            m_tsBtns[index].ResetToBeginning();
            m_stageBtn[index].gameObject.SetActive(false);
            m_passedStages[index].gameObject.SetActive(true);

            m_passedLevel = -1;

            if(isOpenBox)
            {
                PlayButtonAnim();
            }
        });
    }

    /// <summary>
    /// The box tween always plays. The open-box and reduce-time buttons animate only if their board
    /// is active, and otherwise snap to their end positions.
    /// </summary>
    void PlayButtonAnim()
    {
        m_openBoxAnim.enabled = true;
        if (m_openBoard.gameObject.activeSelf)
        {
            m_openBoxBtnAnim.enabled = true;
        }
        else
        {
            m_openBoxBtnAnim.transform.localPosition = m_openBoxBtnAnim.to;
        }

        if (m_openingBoard.gameObject.activeSelf)
        {
            m_reduceTimeBtnAnim.enabled = true;
        }
        else
        {
            m_reduceTimeBtnAnim.transform.localPosition = m_reduceTimeBtnAnim.to;
        }

        // EventDelegate.Set replaces earlier finish handlers, so repeated calls keep a single
        // box-light callback.
        EventDelegate.Set(m_openBoxAnim.onFinished, () =>
        {
            m_boxLight.gameObject.SetActive(true);
        });
    }

    void ShowPassedLight(bool b)
    {
        for(int i = 0; i < m_passedStages.Length; i++)
        {
            // Each passed-stage button is expected to have a child named "Light".
            Transform t = m_passedStages[i].transform.Find("Light");
            t.gameObject.SetActive(b);
        }
    }

    /// <summary>
    /// Points at the open-box button only once ever. The DB key is written the first time the box
    /// is CAN_OPEN with all three sub-levels starred, and later refreshes skip this check.
    /// </summary>
    void RefreshOpenGuild(RiddleManager.LevelState state)
    {
        string key = "UIRiddleFirstPassStage";
        if (state == RiddleManager.LevelState.CAN_OPEN && !DB.HasKey(key))
        {
            int star1, star2, star3;
            RiddleManager.Singleton.GetSubLevelStar(RiddleManager.Singleton.CurStageNum, out star1, out star2, out star3);
            if (star1 > 0 && star2 > 0 && star3 > 0)
            {
                m_ftuePointer.position = m_openBoxBtn.transform.position;
                m_ftuePointer.gameObject.SetActive(true);
                DB.SetInt(key, 1);
            }
        }
    }

    /// <summary>
    /// By default the pointer is suppressed while the UIFTUE window is visible.
    /// </summary>
    void StageButtonGuild(UIButton button, bool ignoreFTUE = true)
    {
        if(ignoreFTUE && UIWindowManager.Singleton.IsVisible<UIFTUE>())
        {
            return;
        }
        m_ftuePointer.position = button.transform.position;
        m_ftuePointer.gameObject.SetActive(true);
    }

    public void RefreshButtonGuild()
    {
        // Points at the current sub-level's button even while the FTUE window is visible. Progress
        // of 3 or more shows nothing.
        int lastStageProgress = LocalUser.Current.RiddleProgress[RiddleManager.Singleton.CurStageNum - 1];
        if (lastStageProgress >= 0 && lastStageProgress < m_stageBtn.Length)
        {
            StageButtonGuild(m_stageBtn[lastStageProgress], false);
        }
    }

    public void OpenBoxEffect()
    {
        // Runs only while countdown time remains. Turning each object off and on restarts it, so
        // the effect replays on every call, and the obtained-item object follows 0.5 seconds
        // later.
        if(RiddleManager.Singleton.GetCountDownLeftTime() > 0)
        {
            m_countDownEffect.gameObject.SetActive(false);
            m_countDownEffect.gameObject.SetActive(true);
            Timer.AddDelayFunc(0.5f, () =>
            {
                m_obtainItem.gameObject.SetActive(false);
                m_obtainItem.gameObject.SetActive(true);
            });
        }
    }

    private UIButton[] m_stageBtn = new UIButton[3];
    private UIButton[] m_passedStages = new UIButton[3];
    private UISprite[] m_passedStars = new UISprite[3];
    private Vector3[] m_passedStarsScale = new Vector3[3];
    private UIButton m_openBoxBtn;
    private UISprite m_progressImg;
    private UISprite m_boxTopBg;
    private UISprite m_boxBottomBg;
    private UISprite m_timeImg;
    private UISprite m_boxEmptyImg;
    private UILabel m_progressTxt;
    private UILabel m_titleTxt;
    private UILabel m_hintTxt;
    private TimeNumber m_openBoxTimeTxt;
    private Transform m_openBoard;
    private Transform m_openingBoard;
    private Transform m_getBoard;
    private Transform m_stageButtonsTrans;
    private Transform m_passedStagesTrans;
    private Transform m_boxLight;
    private Transform m_ftuePointer;
    private Transform m_obtainItem;
    private Transform m_countDownEffect;
    private TweenPosition m_openBoxAnim;
    private TweenPosition m_openBoxBtnAnim;
    private TweenPosition m_reduceTimeBtnAnim;
    private bool m_isUpdateTime;
    private UIRiddleBottom m_uiBottom;
    private TweenPosition[] m_tpBtns = new TweenPosition[3];
    private TweenScale[] m_tsBtns = new TweenScale[3];
    /// <summary>
    /// The state from the previous Refresh or RefreshFirstIn, compared against the new state to
    /// detect entry into CAN_OPEN.
    /// </summary>
    private RiddleManager.LevelState m_state;

    /// <summary>
    /// The 1-based sub-level just passed, or -1 when none is pending.
    /// </summary>
    private int m_passedLevel = -1;
}
