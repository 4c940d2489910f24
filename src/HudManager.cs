/*
 * Drives a single shared heads-up display found under the scene object "UIHud": coin, heart and
 * pet-point counters, side button menus, map buttons and an expandable main menu. Callers request
 * visibility through SetShowItem, ShowMapItems, JustShowMainMenu or HideAllItem, which only set
 * target flags. Update then compares those targets with the current flags in UpdateItems and
 * slides panels in or out with position tweens. Update also refreshes counters, finishes delayed
 * hides and polls the social message badge. Reward helpers fly sprites toward the counters and
 * credit coins, pet points or items after a delay, and virtual hooks let subclasses add buttons
 * and item animations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameAnalyticsSDK.Wrapper;
using KiiCorp.Cloud.Storage;
using Riddle;
using CloudMoe;
using ButtonUtils;


//HUD = Head Up Display
public class HudManager
{
    /// <summary>
    /// Set by the first constructed instance only; later constructions leave it pointing at the
    /// first one.
    /// </summary>
    public static HudManager Instance;
    /// <summary>
    /// Root of the HUD hierarchy; every name lookup in this class searches beneath it.
    /// </summary>
    protected GameObject mUIObject;

    private NumberDrawer m_coinNumber; 
    private NumberDrawer m_campaionPointNumber;
    private NumberDrawer m_challengecount;
    /// <summary>
    /// Looked up by name in InitMenu; OnAddHeart finds its own HeartMax through a fixed
    /// TopLeft/HeartBoard path instead of using this field.
    /// </summary>
    protected Transform m_maxHeart;

    /// <summary>
    /// Board transforms carry optional child NumberDrawer and "Aim" sprites plus an optional
    /// TweenScale, which SetHudButtonState drives as badge, marker and pulse.
    /// </summary>
    protected Transform m_missionBoard;
    protected Transform m_archivementBoard;
    protected Transform m_socialBoard;
    protected Transform m_challengeBoard;
    protected Transform m_vipBoard;
    protected Transform m_dailyRewardBoard;
    protected Transform m_webBoard;
    protected Transform m_giftBoard;
    private Transform m_GoldBoard;

    protected UIButton m_bagBtn;
    protected UIButton m_helpBtn;
    protected UIButton m_musicBtn;
    protected UIButton m_soundBtn;
    protected UIButton m_outBtn;
    protected UIButton m_settingBtn;
    protected UIButton m_mainBtn;
    protected UIButton m_out1Btn;
    protected UIButton m_addCoinBtn;
    protected UIButton m_addHeartBtn;

    /// <summary>
    /// True while the expanded main menu (mask and extra buttons) is open; OnMainBtn flips it only
    /// after acting on the old value.
    /// </summary>
    public bool IsMainMuneShowingExtend = false;

    protected TweenPosition m_tweenHeart;
    protected TweenPosition m_tweenMap;
    protected TweenPosition m_tweenCoins;
    protected TweenPosition m_tweenCompaion;

    /// <summary>
    /// Side and top menus slide together as the button-menu group in UpdateItems.
    /// </summary>
    protected TweenPosition m_leftMenu;
    protected TweenPosition m_rightMenu;
    protected TweenPosition m_mainMenu;
    protected TweenPosition m_topMenu;
    protected TweenPosition m_tweenTree;

    /// <summary>
    /// Fade on the "BlockerBtn" mask behind the expanded main menu; clicking the mask also runs
    /// OnMainBtn.
    /// </summary>
    private TweenAlpha m_mainMask;

    protected UIButton m_achivementBtn;
    private TweenPosition m_tweenSocial;
    protected UIButton m_socialBtn;
    private TweenPosition m_tweenSubscribe;
    protected TweenPosition m_flyBag;
    public UISprite Heart;
    public UISprite PetPoint;
    public UISprite Gold;


    /// <summary>
    /// Startup time at which a delayed hide was requested; 0 means no hide is pending, and Update
    /// treats anything above 0.1 as pending.
    /// </summary>
    private float m_hideAllTime = 0f;

    /// <summary>
    /// Day of year (1 to 366) of the last mission button click, persisted under
    /// "MissionBtnLastClickDay" and used for the two-day reminder pulse.
    /// </summary>
    private int m_lastClickMissionBtnDay = 0;

    /// <summary>
    /// Current visibility of each HUD group, as last applied by UpdateItems.
    /// </summary>
    private bool m_bShowHeart = false;
    private bool m_bShowCoins = false;
    private bool m_bShowButtonMenu = false;
    private bool m_bShowCampaionPoint = false;
    private bool m_bShowAddBtn = false;
    private bool m_bShowMapBtn = false;
    protected bool m_bShowFakeHeart = false;
    public bool m_bShowMainMenu = false;

    /// <summary>
    /// Requested visibility; UpdateItems plays a tween only where a requested flag differs from its
    /// current flag, or when forced.
    /// </summary>
    private bool m_toShowCoins = false;
    private bool m_toShowHeart = false;
    private bool m_toShowAddBtn = false;
    private bool m_toShowCampaionPoint = false;
    private bool m_toShowButtonMenu = false;
    private bool m_toShowMapBtn = false;
    private bool m_toShowMainMenu = false;

    /// <summary>
    /// Analytics tag set by SubmitRewards and consumed by the next PlayFlyRewards call.
    /// </summary>
    public bool m_submitReward = false;
    public string m_rewardItemType;
    public string m_rewardItemName;

    /// <summary>
    /// Startup time of the last social badge poll in Update; starting at 0 makes the first poll
    /// happen as soon as the conditions hold.
    /// </summary>
    private float m_lastRefreshTime;

    /// <summary>
    /// Number of boards that have started their pulse since RefreshLeftOrRightMenu last reset it;
    /// SetHudButtonState starts a pulse only while it is 0.
    /// </summary>
    public int AlertCount;

    /// <summary>
    /// Filled once in the constructor; colliders created under the HUD later are not in it.
    /// </summary>
    private List<BoxCollider> m_colliderlist = new List<BoxCollider>();

    public HudManager()
    {
        // Only the first construction initialises anything; a second instance keeps all its
        // references null.
        if (Instance == null)
        {
            Instance = this;

            mUIObject = GameObject.Find("UIHud");

            // InitMenu must run before UpdateItems(true), which plays the tweens it finds; the
            // forced update then puts every group in line with the initial all-false targets.
            InitMainMenu();
            InitMenu();
            UpdateItems(true);

            UIToolkits.FindComponents<BoxCollider>(mUIObject.transform, m_colliderlist);

            // On first run today is stored, so the mission reminder cannot fire until at least two
            // days later.
            if(DB.HasKey("MissionBtnLastClickDay"))
            {
                m_lastClickMissionBtnDay = DB.GetInt("MissionBtnLastClickDay");
            }
            else
            {
                m_lastClickMissionBtnDay = System.DateTime.Now.DayOfYear;
                DB.SetInt("MissionBtnLastClickDay", m_lastClickMissionBtnDay);
            }
            
        }
    }

    /// <summary>
    /// Disables every HUD collider captured at construction so clicks pass nothing to HUD buttons;
    /// destroyed entries are skipped by the Unity null check.
    /// </summary>
    public void HideCollider()
    {
        foreach (var item in m_colliderlist)
        {
            if(item != null)
            {
                item.enabled = false;
            }
        }
    }

    /// <summary>
    /// Counterpart of HideCollider, re-enabling the same captured set.
    /// </summary>
    public void OpenCollider()
    {
        foreach (var item in m_colliderlist)
        {
            if (item != null)
            {
                item.enabled = true;
            }
        }
    }

    /// <summary>
    /// Clears the requested flags of every group but the add buttons; the tweens run on the next
    /// Update. Immediately deactivates the root now, otherwise Update deactivates it about one
    /// second later, e.g. a request at 12.0 s hides the root on the first frame after 13.0 s.
    /// </summary>
    public void HideAllItem(bool immediately = false)
    {
        m_toShowCoins = false;
        m_toShowHeart = false;
        m_toShowCampaionPoint = false;
        m_toShowButtonMenu = false;
        m_toShowMapBtn = false;
        m_toShowMainMenu = false;
        if(immediately)
        {
            mUIObject.gameObject.SetActive(false);
            m_hideAllTime = 0f;
        }
        else
        {
            m_hideAllTime = Timer.GetSysTimeSinceStartUp();
        }
    }

    /// <summary>
    /// Name lookups below the HUD root, for callers that need HUD parts without holding references.
    /// </summary>
    public Transform GetHudTransform(string componentName)
    {
        return UIToolkits.FindChild(mUIObject.transform, componentName);
    }

    public T GetChildComponent<T>(string componentName) where T : Component
    {
        return UIToolkits.FindComponent<T>(mUIObject.transform, componentName);
    }

    public bool AddChildComponentMouseClick(string componentName, EventDelegate.Callback callback)
    {
        return UIToolkits.AddChildComponentMouseClick(mUIObject.transform, componentName, callback);
    }

    /// <summary>
    /// Applies one board's notice state: a number badge shown only for a count above 0, the "Aim"
    /// marker shown exactly when collectable, and a scale pulse. Boards that are inactive in the
    /// hierarchy are left untouched. Only the first collectable board after an AlertCount reset
    /// starts pulsing, so after RefreshLeftOrRightMenu at most one board begins a new pulse. A
    /// non-collectable board has its pulse reset and disabled.
    /// </summary>
    public virtual void SetHudButtonState(Transform transBoard, int noticeCount, bool collectable)
    {
        if(transBoard == null)
        {
            return;
        }

        if(!transBoard.gameObject.activeInHierarchy)
        {
            return;
        }
        var refreshNumber = UIToolkits.FindComponent<NumberDrawer>(transBoard);
        if(refreshNumber != null)
        {
            if(noticeCount > 0)
            {
                refreshNumber.gameObject.SetActive(true);
                refreshNumber.SetNumberRapid(noticeCount);
            }
            else
            {
                refreshNumber.gameObject.SetActive(false);
            }
        }

        var aim = UIToolkits.FindComponent<UISprite>(transBoard, "Aim");
        if(aim != null)
        {
            if(collectable)
            {
                aim.gameObject.SetActive(true);
            }
            else
            {
                aim.gameObject.SetActive(false);
            }
        }

        var tweenScale = transBoard.GetComponent<TweenScale>();
        if(tweenScale != null)
        {
            if(collectable)
            {
                if(AlertCount == 0)
                {
                    tweenScale.ResetToBeginning();
                    tweenScale.PlayForward();
                    AlertCount++;
                }
            }
            else
            {
                tweenScale.ResetToBeginning();
                tweenScale.enabled = false;
            }
        }
    }    

    /// <summary>
    /// Shows the full map layout: coins, heart, add buttons, button menus, map buttons and main
    /// menu, with the pet-point counter off.
    /// </summary>
    public void ShowMapItems()
    {
        SetShowItem(true, true, true, false, true, true, true, true);
        m_hideAllTime = 0f;
    }

    /// <summary>
    /// Requests the main menu button alone and hides every other group.
    /// </summary>
    public void JustShowMainMenu()
    {
        SetShowItem(false, false, false, false, false, false, true, false);
        m_hideAllTime = 0f;
    }

    /// <summary>
    /// Records the requested layout and reactivates the root at once; the slide tweens follow in
    /// the next UpdateItems. The map button request is ignored unless the mini map is enabled, so
    /// it otherwise keeps its previous value. Setting m_hideAllTime to 0 cancels any pending
    /// delayed hide.
    /// </summary>
    public void SetShowItem(bool bShowCoins, bool bShowHeart, bool bShowAddBtn, bool bShowCampaionPoint, bool bShowButtonMenu, bool bShowMapBtn, bool bShowMainMenu, bool bShowTopMenu)
    {
        mUIObject.gameObject.SetActive(true);

        m_toShowCoins = bShowCoins;
        m_toShowHeart = bShowHeart;
        m_toShowAddBtn = bShowAddBtn;
        m_toShowCampaionPoint = bShowCampaionPoint;
        m_toShowButtonMenu = bShowButtonMenu;
        if(GameEnviroment.Instance.useMiniMap)
            m_toShowMapBtn = bShowMapBtn;
        m_toShowMainMenu = bShowMainMenu;

        m_hideAllTime = 0f;



        // Offline mode always suppresses the pet-point counter, whatever the caller asked.
        if(GameEnviroment.Instance.OffLineMode)
        {
            m_toShowCampaionPoint = false;
        }

        // Showing the heart hides the "BuffBoard" panel if it exists.
        if(bShowHeart && GetChildComponent<Transform>("BuffBoard") != null)
        {
            GetChildComponent<Transform>("BuffBoard").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clearing onFinished removes the deactivate callback a previous PlayReverse may have left,
    /// which would otherwise hide the object when this forward play ends.
    /// </summary>
    protected void PlayForward(TweenPosition tweenpos)
    {
        if(tweenpos == null)
        {
            return;
        }

        tweenpos.gameObject.SetActive(true);
        tweenpos.direction = AnimationOrTween.Direction.Forward;
        tweenpos.ResetToBeginning();
        tweenpos.onFinished.Clear();
        tweenpos.PlayForward();
    }

    /// <summary>
    /// The object stays active while sliding out and is deactivated by the finish callback;
    /// EventDelegate.Set replaces any earlier callbacks on the tweener.
    /// </summary>
    private void PlayReverse(TweenPosition tweenpos)
    {
        if (tweenpos == null)
        {
            return;
        }

        tweenpos.PlayReverse();
        EventDelegate.Set(tweenpos.onFinished, delegate ()
        {
            tweenpos.gameObject.SetActive(false);
        });
    }

    protected virtual void OnShowMainView()
    {
    }

    /// <summary>
    /// Each group is handled only when its current flag differs from the requested one, or when
    /// bForce is set; the current flag is updated afterwards, so repeated calls with no change do
    /// nothing. With bForce, hidden groups still get PlayReverse, which deactivates them on finish.
    /// </summary>
    public void UpdateItems(bool bForce = false)
    {
        if (m_bShowHeart != m_toShowHeart || bForce)
        {            
            if (m_toShowHeart)
            {
                // Refreshes the coin counter before the heart board slides in so it does not start
                // from a stale value.
                m_coinNumber.SetNumber(LocalUser.Current.Coins, 0.1f);
                
                PlayForward(m_tweenHeart);
            }
            else
            {
                PlayReverse(m_tweenHeart);    
            }

            m_bShowHeart = m_toShowHeart;
        }

        if (m_bShowCoins != m_toShowCoins || bForce)
        {
            if (m_toShowCoins)
            {
                PlayForward(m_tweenCoins);
            }
            else
            {
                PlayReverse(m_tweenCoins);
            }
            m_bShowCoins = m_toShowCoins;
        }

        if (m_bShowCampaionPoint != m_toShowCampaionPoint || bForce)
        {
            if (m_toShowCampaionPoint)
            {
                PlayForward(m_tweenCompaion);
            }
            else
            {
                PlayReverse(m_tweenCompaion);
            }
            m_bShowCampaionPoint = m_toShowCampaionPoint;
        }

        if (m_bShowButtonMenu != m_toShowButtonMenu || bForce)
        {
            if (m_toShowButtonMenu)
            {
                // The menus are activated before RefreshLeftOrRightMenu so SetHudButtonState,
                // which skips inactive boards, can apply badges and pulses to them.
                m_leftMenu.gameObject.SetActive(true);
                m_rightMenu.gameObject.SetActive(true);
                if (m_topMenu != null)
                {
                    m_topMenu.gameObject.SetActive(true);
                }
                RefreshLeftOrRightMenu();
                PlayForward(m_leftMenu);
                PlayForward(m_rightMenu);
                PlayForward(m_topMenu);

            }
            else
            {
                RefreshLeftOrRightMenu();
                PlayReverse(m_leftMenu);
                PlayReverse(m_rightMenu);
                PlayReverse(m_topMenu);
            }

            m_bShowButtonMenu = m_toShowButtonMenu;
        }

        if (m_bShowMapBtn != m_toShowMapBtn || bForce)
        {
            if (m_toShowMapBtn)
            {
                PlayForward(m_tweenMap);
                // The social board slides in only while logged in, but it is always reversed when
                // the map group hides.
                if (CloudLoginManager.Instance.CurrLoginState == KiiLoginState.LoginSuccess)
                {
                    PlayForward(m_tweenSocial);
                }
                PlayForward(m_tweenTree); 
                if (GameEnviroment.Instance.OpenSubscribe && m_tweenSubscribe != null)
                {
                    PlayForward(m_tweenSubscribe);
                }
            }
            else
            {   
                PlayReverse(m_tweenMap);                
                PlayReverse(m_tweenSocial);
                PlayReverse(m_tweenTree);
                if (GameEnviroment.Instance.OpenSubscribe && m_tweenSubscribe != null)
                {
                    PlayReverse(m_tweenSubscribe);
                }
            }
            m_bShowMapBtn = m_toShowMapBtn;
        }
        if(m_bShowMainMenu != m_toShowMainMenu || bForce )
        {
            if (m_toShowMainMenu)
            {                
                // Resets the position and sets the tween target to that same point, so the forward
                // play ends at the origin wherever the menu had been moved.
                OnShowMainView();
                RefreshIcons();
                HideAllExtendBtn();
                
                m_mainMenu.transform.localPosition = new Vector3(0, 0, 0);
                m_mainMenu.to = m_mainMenu.transform.localPosition;
                PlayForward(m_mainMenu);
            }
            else
            {
                // If the expanded menu is open, its mask is faded out first and the flag cleared,
                // so the next OnMainBtn opens rather than closes.
                if (IsMainMuneShowingExtend)
                {
                    HideMainMenu();
                    PlayReverse(m_mainMenu);
                }
                else
                {
                    PlayReverse(m_mainMenu);
                }
                IsMainMuneShowingExtend = false;
            }
            m_bShowMainMenu = m_toShowMainMenu;
        }

        // The add buttons are toggled directly, with no tween.
        if (m_bShowAddBtn != m_toShowAddBtn || bForce)
        {
            if (m_toShowAddBtn)
            {
                GetChildComponent<UIButton>("AddHeartBtn").gameObject.SetActive(true);
                GetChildComponent<UIButton>("AddCoinBtn").gameObject.SetActive(true);
            }
            else
            {
                GetChildComponent<UIButton>("AddHeartBtn").gameObject.SetActive(false);
                GetChildComponent<UIButton>("AddCoinBtn").gameObject.SetActive(false);
            }

            m_bShowAddBtn = m_toShowAddBtn;
        }
    }

    /// <summary>
    /// The social board is visible in every login state except OffLine.
    /// </summary>
    private void RefreshSocialBtn()
    {
        if(CloudLoginManager.Instance.CurrLoginState != KiiLoginState.OffLine)
        {
            m_socialBoard.gameObject.SetActive(true);
        }
        else
        {
            m_socialBoard.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Rebuilds every side-menu board; AlertCount is reset first so one board in this pass may
    /// start a new pulse. Boards earlier in the list win: a collectable daily reward pulses while a
    /// collectable mission then only shows its marker.
    /// </summary>
    public virtual void RefreshLeftOrRightMenu()
    {
        AlertCount = 0;
        RefreshVideoADBtn();
        RefreshDailyRewardBtn();
        RefreshMissionBtn();
        RefreshSocialBtn();
        RefreshChallengeBtn();
        RefreshRiddleBtn();

        SetHudButtonState(m_vipBoard, 0, false);
    }

    /// <summary>
    /// Only stores the flag; nothing in this class reads it.
    /// </summary>
    public void ShowFakeHeart(bool val)
    {
        m_bShowFakeHeart = val;
    }

    /// <summary>
    /// Hidden until the player has enough available stages. Once shown, it is collectable if the
    /// daily reward can be claimed, or else when the stored "VideoDaily" value is 0.
    /// </summary>
    protected virtual void RefreshDailyRewardBtn()
    {
        bool collectDaliyReward = false;
        if (LocalUser.Current.StageAvailableCount < CapsConfig.Instance.OpenDailyRewardsStageNum)
        {
            m_dailyRewardBoard.gameObject.SetActive(false);
            collectDaliyReward = false;
        }
        else
        {
            m_dailyRewardBoard.gameObject.SetActive(true);
            collectDaliyReward = LocalUser.Current.CanGetDailyReward(out _);
            if (!collectDaliyReward)
            {
                collectDaliyReward = DB.GetInt("VideoDaily") == 0;
            }
        }
        SetHudButtonState(m_dailyRewardBoard, 0, collectDaliyReward);
    }

    /// <summary>
    /// Hidden below the mission stage threshold. Collectable when logged in or in offline mode, a
    /// mission is available and its progress has reached the target. Otherwise, when logged in with
    /// an available mission, a reminder pulse runs if the last click is two or more days away: last
    /// click on day 100 and today day 102 gives 2, a reminder. Across a year end, day 365 against
    /// day 1 gives 364, also a reminder.
    /// </summary>
    private void RefreshMissionBtn()
    {
        bool collectMission = false;
        bool remind = false;
        if (LocalUser.Current.StageAvailableCount < CapsConfig.Instance.OpenMissionStageNum)
        {
            m_missionBoard.gameObject.SetActive(false);
        }
        else
        {
            m_missionBoard.gameObject.SetActive(true);
            if ((CloudLoginManager.Instance.CurrLoginState == KiiLoginState.LoginSuccess || GameEnviroment.Instance.OffLineMode)
                && MissionManager.Instance.MissionAvailable()
                && MissionManager.Instance.GetCurMissionProgress() >= MissionManager.Instance.GetCurMissionTargetProgress())
            {
                collectMission = true;
            }
            else
            {
                if (CloudLoginManager.Instance.CurrLoginState == KiiLoginState.LoginSuccess)
                {
                    if (MissionManager.Instance.MissionAvailable())
                    {                  
                        if(Mathf.Abs(m_lastClickMissionBtnDay - System.DateTime.Now.DayOfYear) >= 2)
                        {
                            remind = true;
                        }                        
                    }
                }

                collectMission = false;
            }
            SetHudButtonState(m_missionBoard, 0, collectMission);
            // SetHudButtonState stops the pulse of a board with nothing to collect, so the reminder starts after it.
            m_missionBoard.GetComponent<TweenScale>().enabled |= remind;
        }
        
    }

    /// <summary>
    /// Shown only when not offline and when HasOpenChallenge is nonzero, with the owned challenge
    /// item count as its badge.
    /// </summary>
    private void RefreshChallengeBtn()
    {
        if(CloudLoginManager.Instance.CurrLoginState != KiiLoginState.OffLine)
        {
            if(ChallengeManager.HasOpenChallenge == 0)
            {
                m_challengeBoard.gameObject.SetActive(false);
            }
            else
            {
                m_challengeBoard.gameObject.SetActive(true);
                int count = GameUserItemManager.Instance.GetItemCount(PurchasedItem.Item_Challenge);
                SetHudButtonState(m_challengeBoard, count, false);
            }         
        }
        else
        {
            m_challengeBoard.gameObject.SetActive(false);
        }        
    }

    /// <summary>
    /// Per-frame hook for subclasses, run before the HUD updates.
    /// </summary>
    public virtual void OnUpdate()
    { }

    /// <summary>
    /// Must be called each frame by the owner; this class has no Unity update of its own.
    /// </summary>
    public void Update()
    {
        OnUpdate();

        UpdateItems();
        if (m_bShowHeart)
        {
            RefreshHeart();
        }

        if (m_bShowCoins)
        {
            // Counters track the local user values every frame while their board is shown.
            m_coinNumber.SetNumber(LocalUser.Current.Coins, 0.2f);
        }

        if (m_bShowCampaionPoint)
        {
            m_campaionPointNumber.SetNumber(LocalUser.Current.PetPoint, 0.1f);
        }

        // Finishes a delayed HideAllItem once a second has passed after the request.
        if (m_hideAllTime > 0.1f && Timer.GetSysTimeSinceStartUp() > m_hideAllTime + 1f)
        {
            mUIObject.gameObject.SetActive(false);
            m_hideAllTime = 0f;
        }
        
        // While logged in on the map, the social badge is recounted every 3 seconds, leaving out
        // unlock-help agreements and riddle-time-reduce messages.
        if (CloudLoginManager.Instance != null && CloudLoginManager.Instance.CurrLoginState == KiiLoginState.LoginSuccess 
            && GlobalVars.CurAppFlow == TAppFlow.Map )
        {
            if(Timer.GetSysTimeSinceStartUp() - m_lastRefreshTime > 3f)
            {
                m_lastRefreshTime = Timer.GetSysTimeSinceStartUp();
                int messCount = CloudLoginManager.Instance.CurrentUser.Messages.Where(p => p.MsgType != KiiMsgType.AgreeUnLockHelp && p.MsgType != KiiMsgType.SendReduceRiddleTime).Count();
                SetHudButtonState(m_socialBoard, messCount, false);
            }
        }
    } 

    /// <summary>
    /// Hook called with true when the expanded main menu opens and false when it closes.
    /// </summary>
    protected virtual void OnShowMenu(bool forward) { }

    /// <summary>
    /// Looks up every HUD part by name and wires the click handlers. Lookups that other code uses
    /// without null checks (menus, main tweens, coin and pet-point counters) need those names
    /// present. m_tweenCompaion and m_GoldBoard must be found before PetPoint and Gold are looked
    /// up inside them.
    /// </summary>
    protected virtual void InitMenu()
    {
        m_bagBtn = GetChildComponent<UIButton>("BagBtn");
        m_mainMenu = GetChildComponent<TweenPosition>("MainMenu");

        m_soundBtn = GetChildComponent<UIButton>("SoundBtn");
        m_musicBtn = GetChildComponent<UIButton>("MusicBtn");
        m_outBtn = GetChildComponent<UIButton>("OutBtn");        
        m_settingBtn = GetChildComponent<UIButton>("SettingBtn");
        m_helpBtn = GetChildComponent<UIButton>("HelpBtn");

        m_mainMask = GetChildComponent<TweenAlpha>("BlockerBtn");

        m_out1Btn = GetChildComponent<UIButton>("OutBtn1");

        m_leftMenu = GetChildComponent<TweenPosition>("LeftMenu");
        m_rightMenu = GetChildComponent<TweenPosition>("RightMenu");

        m_topMenu = GetChildComponent<TweenPosition>("TopMenu");

        m_tweenHeart = GetChildComponent<TweenPosition>("HeartBoard");
        m_tweenCoins = GetChildComponent<TweenPosition>("CoinsBoard");
        m_tweenCompaion = GetChildComponent<TweenPosition>("CompaionBoard");

        // "CoinsBoard" is fetched both as a tween for sliding and as a transform to search for the
        // gold icon.
        m_GoldBoard = GetChildComponent<Transform>("CoinsBoard");

        m_achivementBtn = GetChildComponent<UIButton>("ArchivementBtn");

        m_webBoard = GetChildComponent<Transform>("WebBoard");
        m_missionBoard = GetChildComponent<Transform>("MissionBoard");
        m_socialBoard = GetChildComponent<Transform>("SocialBoard");
        m_challengeBoard = GetChildComponent<Transform>("ChallengeBoard");
        m_archivementBoard = GetChildComponent<Transform>("ArchivementBoard");
        m_vipBoard = GetChildComponent<Transform>("VIPBoard");
        m_dailyRewardBoard = GetChildComponent<Transform>("DailyRewardBoard");
        m_giftBoard = GetChildComponent<Transform>("GiftBagBoard");

        m_maxHeart = GetChildComponent<Transform>("HeartMax");

        AddChildComponentMouseClick("ChallengeBtn", OnChallengeBtnClick);

        m_campaionPointNumber = GetChildComponent<NumberDrawer>("CampaionPointCount");

        Heart = GetChildComponent<UISprite>("HeartBtn");
        PetPoint = UIToolkits.FindComponent<UISprite>(m_tweenCompaion.transform, "PetPointIcon");
        Gold = UIToolkits.FindComponent<UISprite>(m_GoldBoard, "StoreBtn");

        m_tweenMap = GetChildComponent<TweenPosition>("MapBtn");

        m_tweenSocial = GetChildComponent<TweenPosition>("SocialBoard");

        m_tweenTree = GetChildComponent<TweenPosition>("TreeBoard");

        m_tweenSubscribe = GetChildComponent<TweenPosition>("SubscribeBoard");
        // With subscription off the board is hidden here and UpdateItems never tweens it.
        if(GameEnviroment.Instance.OpenSubscribe == false && m_tweenSubscribe != null)
        {
            m_tweenSubscribe.gameObject.SetActive(false);
        }

        // All slide groups start inactive; the constructor's forced UpdateItems then applies the
        // requested state.
        m_tweenHeart.gameObject.SetActive(false);
        m_tweenMap.gameObject.SetActive(false);
        m_tweenCoins.gameObject.SetActive(false);
        m_tweenCompaion.gameObject.SetActive(false);
        
        m_leftMenu.gameObject.SetActive(false);
        m_rightMenu.gameObject.SetActive(false);
        UIToolkits.SetActive(m_topMenu, false);
        m_mainMenu.gameObject.SetActive(false);

        if(m_tweenTree != null)
        {
            m_tweenTree.gameObject.SetActive(false);
        }


        GetChildComponent<Transform>("MyInfoBtn").gameObject.SetActive(true);
        AddChildComponentMouseClick("MyInfoBtn", OnClickMyInfo);

        AddChildComponentMouseClick("MissionBtn", OnMissionBtnClick);

        AddChildComponentMouseClick("DailyRewardBtn", OnDailyRewardBtnClick);

        AddChildComponentMouseClick("OutBtn", delegate() { OnQuitClicked(); });

        AddChildComponentMouseClick("OutBtn1", delegate() { OnQuitClicked(); });

        AddChildComponentMouseClick("HelpBtn",
            delegate ()
            {                
                BaseApplication.BaseSingleton.mCurGameState.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIHowToPlay>());
            });

        m_mainBtn = GetChildComponent<UIButton>("MainBtn");
        AddChildComponentMouseClick("MainBtn", OnMainBtn);
        AddChildComponentMouseClick("BlockerBtn", OnMainBtn);

        // Settings is ignored while the map head is in its FlyBird move.
        AddChildComponentMouseClick("SettingBtn",
        delegate ()
        {
            if (MapController.Instance != null && MapController.Instance.HeadMoveFlow == MapController.MoveFlow.FlyBird)
            {
                return;
            }
            BaseApplication.BaseSingleton.mCurGameState.PopUpWindow(UIWindowManager.Singleton.CreateWindow<UISetting>());
        });

        m_flyBag = GetChildComponent<TweenPosition>("FlyBag");

        // The user board is hidden when challenges are disabled, if it exists.
        if (!GameEnviroment.Instance.UseChallenge && GetChildComponent<Transform>("UserBoard"))
        {
            GetChildComponent<Transform>("UserBoard").gameObject.SetActive(false);
        }


        AddChildComponentMouseClick("ArchivementBtn", OnAchievementBtnClick);
        AddChildComponentMouseClick("AddHeartBtn", OnAddHeart);

        AddChildComponentMouseClick("MapBtn", OnMapBtnClick);

        m_coinNumber = GetChildComponent<NumberDrawer>("MoneyNumber");

        m_addCoinBtn = GetChildComponent<UIButton>("AddCoinBtn");
        m_addHeartBtn = GetChildComponent<UIButton>("AddHeartBtn");
        // Coin purchase entry: blocked with a message when the store is hidden, and ignored while
        // another popup is open. It then opens the coin tab, records the pay score and logs a
        // design event when analytics is enabled.
        EventDelegate.Set(m_addCoinBtn.onClick, delegate ()
        {
            if (GameEnviroment.Instance.HideStore == 1)
            {
                UIMessageBox.Show(Localization.Get("StoreHided"),true, null, "UIMessageTitle");
                return;
            }
            if (BaseApplication.BaseSingleton.mCurGameState.GetPopUpWindow() != null)
            {
                return;
            }
            PaymentManager.GetInstance().CartType = "UIStore";
            LoginState.Instance.PopUpStoreUI(UIStore.StoreTab.COIN, true);
            LocalUser.Current.ChangePayScore(PayScores.OpenMall, 0);
            if (GameEnviroment.Instance.EnableGA == true)
            {
                GA_Wrapper.AddDesignEvent("OpenShop:CoinBtn", null);
            }
        });


        AddChildComponentMouseClick("SocialBtn", OnSocialBtnClick);

        m_socialBtn = GetChildComponent<UIButton>("SocialBtn");       

        m_campaionPointNumber.SetNumberRapid(LocalUser.Current.PetPoint);

        AddChildComponentMouseClick("BagBtn", delegate ()
        {
            BaseApplication.BaseSingleton.mCurGameState.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIBaggage>());
        });

        // Syncs both counters at once so the HUD does not count up from zero on first show.
        ImmediateUpdateCoinPetPoint();
    }

    /// <summary>
    /// Recording the click day and stopping the pulse happen before the login check, so they apply
    /// even when the window opens only after a reconnect.
    /// </summary>
    void OnMissionBtnClick()
    {
        m_lastClickMissionBtnDay = System.DateTime.Now.DayOfYear;
        DB.SetInt("MissionBtnLastClickDay", m_lastClickMissionBtnDay);
        m_missionBoard.GetComponent<TweenScale>().enabled = false;

        // While logging in or after a failed login, a waiting dialog is shown whose callback calls
        // this handler again, and auto-login is retried; the retried call re-checks the state.
        // OffLine counts as usable, so the window opens without a connection.
        if(CloudLoginManager.Instance.CurrLoginState != KiiLoginState.LoginSuccess && CloudLoginManager.Instance.CurrLoginState != KiiLoginState.OffLine)
        {
            UIWindowManager.Singleton.GetUIWindow<UIConnectWaitting>().ShowConnecting(() =>
            {
                OnMissionBtnClick();
            });
            CloudLoginManager.Instance.RetryAutoLogin();
        }
        else
        {
            LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIMission>());
        }  
    }

    /// <summary>
    /// Same reconnect-then-retry pattern as the mission button, opening the daily rewards window.
    /// </summary>
    protected void OnDailyRewardBtnClick()
    {
        if (CloudLoginManager.Instance.CurrLoginState != KiiLoginState.LoginSuccess && CloudLoginManager.Instance.CurrLoginState != KiiLoginState.OffLine)
        {
            UIWindowManager.Singleton.GetUIWindow<UIConnectWaitting>().ShowConnecting(() =>
            {
                OnDailyRewardBtnClick();
            });
            CloudLoginManager.Instance.RetryAutoLogin();
        }
        else
        {
            LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIDailyRewards>());
        }
    }

    /// <summary>
    /// Plays the board-in sound when sound effects are on, then opens the blocker selector.
    /// </summary>
    public virtual void OnMapBtnClick()
    {
        if (GlobalVars.UseSFX)
        {
            AudioController.Play("BoardIn");
        }

        BaseApplication.BaseSingleton.mCurGameState.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIBlockerSelector>());
    }

    /// <summary>
    /// Reconnect-then-retry like the mission button; once usable, it shows the social window
    /// directly instead of through the game state popup.
    /// </summary>
    public virtual void OnSocialBtnClick()
    {
        if(CloudLoginManager.Instance.CurrLoginState != KiiLoginState.LoginSuccess && CloudLoginManager.Instance.CurrLoginState != KiiLoginState.OffLine)
        {
            UIWindowManager.Singleton.GetUIWindow<UIConnectWaitting>().ShowConnecting(() =>
            {
                OnSocialBtnClick();
            });
            CloudLoginManager.Instance.RetryAutoLogin();
        }
        else
        {
            UIWindowManager.Singleton.GetUIWindow<UISocial>().ShowSocialUI();
        }
    }

    /// <summary>
    /// Opens the challenge list with no login check, logging a design event if analytics is
    /// enabled.
    /// </summary>
    public virtual void OnChallengeBtnClick()
    {
        if(GameEnviroment.Instance.EnableGA)
        {
            GA_Wrapper.AddDesignEvent("ChallengeUI:ChallengeBtnClick", null);
        }
        LoginState.Instance.PopChallengeListUI();
    }

    /// <summary>
    /// Reconnect-then-retry like the mission button, opening the achievements window.
    /// </summary>
    private void OnAchievementBtnClick()
    {
        if (CloudLoginManager.Instance.CurrLoginState != KiiLoginState.LoginSuccess && CloudLoginManager.Instance.CurrLoginState != KiiLoginState.OffLine)
        {
            UIWindowManager.Singleton.GetUIWindow<UIConnectWaitting>().ShowConnecting(() =>
            {
                OnAchievementBtnClick();
            });
            CloudLoginManager.Instance.RetryAutoLogin();
        }
        else
        {
            LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIArchivement>());
        }
    }

    /// <summary>
    /// Empty strings are passed for all three arguments of the user info window.
    /// </summary>
    public virtual void OnClickMyInfo()
    {
        UIWindowManager.Singleton.GetUIWindow<UIUserInfo>().ShowDetailsByUserId(string.Empty, string.Empty, string.Empty);
    }

    /// <summary>
    /// Called each frame from Update while the heart board is shown; subclasses may replace the
    /// refresh.
    /// </summary>
    protected virtual void RefreshHeart()
    {
        HeartManager.RefreshHeart();
    }

    /// <summary>
    /// Wires the map, music and sound buttons; InitMenu registers a second handler name on "MapBtn"
    /// through the same helper.
    /// </summary>
    void InitMainMenu()
    {
        AddChildComponentMouseClick("MapBtn",
            delegate()
        {
            BaseApplication.BaseSingleton.mCurGameState.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIBlockerSelector>());
            CameraEffectManager.Singleton.BlurGameArea(false, false, false);
        });

        AddChildComponentMouseClick("MusicBtn",
            delegate()
        {

            // Music is toggled, persisted as 1 or 0 under "Music", and applied to the audio
            // controller. When switched on, map music plays outside the three game modes and the
            // game's own music plays inside them.
            GlobalVars.UseMusic = !GlobalVars.UseMusic;
            DB.SetInt("Music", GlobalVars.UseMusic ? 1 : 0);
            AudioController.EnableMusic(GlobalVars.UseMusic);
            if (GlobalVars.UseMusic)
            {
                if (GlobalVars.CurAppFlow != TAppFlow.GameMode_Normal && 
                    GlobalVars.CurAppFlow != TAppFlow.GameMode_Challenge && 
                    GlobalVars.CurAppFlow != TAppFlow.GameMode_Riddle)
                {
                    AudioController.PlayMusic("MapMusic");
                }
                else
                {
                    GameLogic.Singleton.PlayMusic();
                }
            }
            RefreshIcons();
        });

        AddChildComponentMouseClick("SoundBtn",
            delegate()
        {
            // Sound effects are toggled and persisted under "SFX", and the audio controller's
            // DisableAudio is kept as the inverse.
            GlobalVars.UseSFX = !GlobalVars.UseSFX;
            DB.SetInt("SFX", GlobalVars.UseSFX ? 1 : 0);
            AudioController.Instance.DisableAudio = !GlobalVars.UseSFX;
            RefreshIcons();
        });      
    }

    /// <summary>
    /// Collapses the expanded menu's extra buttons and mask without tweening; sound, music, help
    /// and the second out button may be absent, while the rest are assumed present.
    /// </summary>
    public void HideAllExtendBtn()
    {
        if(m_soundBtn != null)
        {
            m_soundBtn.gameObject.SetActive(false);
        }

        if(m_musicBtn != null)
        {
            m_musicBtn.gameObject.SetActive(false);
        }      

        m_outBtn.gameObject.SetActive(false);
        
        m_settingBtn.gameObject.SetActive(false);

        if(m_helpBtn != null)
        {
            m_helpBtn.gameObject.SetActive(false);
        }

        m_mainMask.gameObject.SetActive(false);

        if(m_out1Btn != null)
        {
            m_out1Btn.gameObject.SetActive(false);
        }

        m_achivementBtn.gameObject.SetActive(false);

        m_bagBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Toggles the expanded main menu. Outside challenge mode, while a tutorial is active and the
    /// current stage's tutorial is unfinished, the click is blocked in normal mode only during a
    /// board tutorial, and in other flows always. It is also blocked while the new tutorial window
    /// is visible or the map is moving.
    /// </summary>
    public void OnMainBtn()
    {
        if(GlobalVars.CurAppFlow != TAppFlow.GameMode_Challenge)
        {
            if(FtueManager.Instance != null && FtueManager.Instance.HasFtue())
            {
                if(LocalUser.Current.StageFTUEFinished < GlobalVars.CurStageNum)
                {
                    if(GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal)
                    {
                        FTUEItem item = FtueManager.Instance.CurrentFtue;
                        if(item.ftueType == FTUEType.FTUE_Board)
                        {
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }
        
        if(UIWindowManager.Singleton.IsVisible<UIFTUENew>())
        {
            return;
        }

        if (MapController.Instance != null && MapController.Instance.IsMoving())
        {
            return;
        }

        if (GlobalVars.UseSFX)
        {
            // The flag still holds the pre-toggle value here, so false means the menu is about to
            // open.
            if(IsMainMuneShowingExtend == false)
            {
                AudioController.Play("BoardIn"); 
            }
            else
            {
                AudioController.Play("BoardOut");
            }            
        }

        if (!IsMainMuneShowingExtend)
        {
            ShowMainMenu();
            CameraEffectManager.Singleton.BlurGameArea(true, false, true);
        }
        else
        {
            HideMainMenu();
            CameraEffectManager.Singleton.BlurGameArea(false, false, false);
        }

        // In the three game modes the game pauses when the menu opens and resumes when it closes.
        if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal || GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge || 
            GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
        {
            if (GameLogic.Singleton != null)
            {
                if (!IsMainMuneShowingExtend)
                {
                    GameLogic.Singleton.PauseGame();
                }
                else
                {
                    GameLogic.Singleton.ResumeGame(true);
                }
            }
        }
        // Flipped last so every check above sees the state before the click.
        IsMainMuneShowingExtend = !IsMainMuneShowingExtend;
    }

    /// <summary>
    /// Opening fades in the mask from its start and lets subclasses show their buttons through
    /// OnShowMenu(true).
    /// </summary>
    protected void ShowMainMenu()
    {
        OnShowMenu(true);
        ShowMainMenuItem(m_mainMask);
        RefreshIcons();
    }

    protected void HideMainMenu()
    {
        OnShowMenu(false);
        HideMainMenuItem(m_mainMask);
    }

    protected virtual void RefreshIcons()
    {

    }

    /// <summary>
    /// Same pattern as PlayForward but for any tweener; clearing onFinished stops a pending hide
    /// callback from deactivating it after it appears.
    /// </summary>
    protected void ShowMainMenuItem(UITweener tweener)
    {
        tweener.gameObject.SetActive(true);
        tweener.direction = AnimationOrTween.Direction.Forward;
        tweener.ResetToBeginning();
        tweener.onFinished.Clear();
        tweener.PlayForward();
    }

    /// <summary>
    /// On finish the optional callback runs first, then the object is deactivated; Set replaces any
    /// earlier finish callbacks.
    /// </summary>
    protected void HideMainMenuItem(UITweener tweener, Action callback = null)
    {
        tweener.direction = AnimationOrTween.Direction.Reverse;
        tweener.ResetToBeginning();
        tweener.PlayReverse();
        EventDelegate.Set(tweener.onFinished, delegate()
        {
            if(callback != null)
            {
                callback();
            }
            tweener.gameObject.SetActive(false);
        });
    }


    /// <summary>
    /// Back/quit handling. It first closes the stage editor, collapses the expanded menu through
    /// OnMainBtn (which also resumes a paused game) and ends any visible tutorial. In a game mode,
    /// the quit-game prompt is skipped while loading, while back is locked, while a tip is running
    /// or while the stage target window is visible. Elsewhere a quit confirmation opens unless back
    /// is locked.
    /// </summary>
    public void OnQuitClicked()
    {
        if(UIWindowManager.Singleton.IsVisible<UIStageEditor>())
        {
            UIWindowManager.Singleton.GetUIWindow<UIStageEditor>().HideWindow(clearTop: true);
        }

        if(IsMainMuneShowingExtend == true)
        {
            OnMainBtn();
        }

        if(UIWindowManager.Singleton.IsVisible<UIFTUENew>())
        {
            UIWindowManager.Singleton.GetUIWindow<UIFTUENew>().EndFTUE();
        }
        if(UIWindowManager.Singleton.IsVisible<UIFTUE>())
        {
            UIWindowManager.Singleton.GetUIWindow<UIFTUE>().EndFTUEStep();
        }

        if(GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal || GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge
           || GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
        {
            if(GlobalVars.IsLoading == true)
            {
                return;
            }

            if(GlobalVars.LockBackButton == true)
            {
                return;
            }
            if (GlobalVars.NeedPlayArearTip == TipOrTargetState.TipRunning)
            {
                return;
            }

            if (UIWindowManager.Singleton.IsVisible<UIStageTarget>())
            {
                return;
            }
            if(UIWindowManager.Singleton.IsVisible<UIStageEditor>())
            {
                UIWindowManager.Singleton.GetUIWindow<UIStageEditor>().HideWindow(clearTop: true);
            }
            GameState.Instance.PopUpQuitGameUI(true);
        }
        else if (!GlobalVars.LockBackButton)
        {
            BaseApplication.BaseSingleton.mCurGameState.PopUpWindow(UIWindowManager.Singleton.CreateWindow<UIQuitConfirm>());
        }
    }

    /// <summary>
    /// After 0.4 s one sprite flies from the button toward a point 15 pixels right of the pet-point
    /// icon over 1 s. A further second later 2 points are added, an analytics resource event is
    /// logged if enabled, and the callback runs, about 1.4 s after the call.
    /// </summary>
    public void PraiseUser(string userAccount, UIButton bt, Action callback = null)
    {
        // The camera is read now, while the screen positions are taken when the delayed code runs,
        // so they reflect the layout at that moment.
        Camera cam = GlobalVars.cameraUI.GetComponent<Camera>();
        if(GameEnviroment.Instance.EnableGA)
        {
            GA_Wrapper.AddDesignEvent("Pet:GetPetPointBySentiment", 2f, null);
        }
        Timer.AddDelayFunc(0.4f, delegate ()
        {
            Vector3 buttonScreenPos = UIToolkits.GetUIObjectScreenPos(bt.transform, cam);


            Vector3 petpointScreenPos = UIToolkits.GetUIObjectScreenPos(Instance.PetPoint.transform, cam);

            petpointScreenPos.x = petpointScreenPos.x+15;

            FlyEffectManager.Singleton.AddFlyEffect(EffectSprite.UISingleSpriteOnUI, "AddPetPoint2", "", 
                                                    buttonScreenPos, petpointScreenPos, 1.0f, 0, null);

            
            Timer.AddDelayFunc(1f, delegate () {
                PetManager.Singleton.AddPetPoint(2); // praise用户获得2PetPoint
                if(GameEnviroment.Instance.EnableGA)
                {
                    GA_Wrapper.AddResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "PetPoint", 2, "Pet", "Like");
                }
                if(callback != null)
                {
                    callback();
                }
            });
        });
    }

    /// <summary>
    /// Arms analytics tagging for the next PlayFlyRewards call only; that call clears the flag.
    /// </summary>
    public void SubmitRewards(string type, string name)
    {
        m_rewardItemType = type;
        m_rewardItemName = name;
        m_submitReward = true;
    }

    /// <summary>
    /// Uses the same source transform for every reward item, since the overload below indexes its
    /// array by item position.
    /// </summary>
    public void PlayFlyRewards(GameRewards rewards,  Transform trans, Action endCb = null,
                               float goldDelayTime = 0.6f)
    {
        Transform[] Ts = new Transform[rewards.Items.Count];
        for(int i = 0; i < Ts.Length; ++i)
        {
            Ts[i] = trans;
        }
        PlayFlyRewards(rewards, Ts, endCb, goldDelayTime);
    }

    /// <summary>
    /// Gold and pet points fly to their counters and are credited after goldDelayTime, while items
    /// are added to the inventory at once and then flown as one batch. The transform array needs
    /// one entry for each reward item. endCb goes to PlayFlyItems when any item was present,
    /// otherwise it runs after 1 s.
    /// </summary>
    public void PlayFlyRewards(GameRewards rewards,  Transform[] trans, Action endCb = null,
                               float goldDelayTime = 0.6f)
    {
        // Snapshots of the tag, because the delayed credits run after m_submitReward is cleared at
        // the end of this method.
        bool submitReward = m_submitReward;
        string rewardItemType = m_rewardItemType;
        string rewardItemName = m_rewardItemName;
        List<PurchasedItem> flyItems = new List<PurchasedItem>();
        List<Transform> flyTrans = new List<Transform>();
        List<int> flyNums = new List<int>();
        for (int index = 0; index < rewards.Items.Count; ++index)
        {
            // A per-iteration copy so each delayed lambda reads its own item rather than the
            // loop's final index.
            int i = index;
            switch (rewards.Items[index].Type)
            {
            case GameRewardType.Gold:                
                Instance.PlayFlyEffect(HudFlyEffect.Gold, trans[index], rewards.Items[index].Value);
                Timer.AddDelayFunc(goldDelayTime, () => 
                                   {
                                       PaymentManager.GetInstance().AddCoins(rewards.Items[i].Value, true);
                                       if(submitReward && GameEnviroment.Instance.EnableGA)
                                       {
                                           GA_Wrapper.AddResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Coins", rewards.Items[i].Value, rewardItemType, rewardItemName);
                                       }
                                   });
                break;
            case GameRewardType.PetPoint:
                Instance.PlayFlyEffect(HudFlyEffect.PetPoint, trans[index], rewards.Items[index].Value);
                  
                    Timer.AddDelayFunc(goldDelayTime, () => 
                    {
                        PetManager.Singleton.AddPetPoint(rewards.Items[i].Value);
                        if(submitReward && GameEnviroment.Instance.EnableGA)
                        {
                            GA_Wrapper.AddResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "PetPoint", rewards.Items[i].Value, rewardItemType, rewardItemName);
                        }
                    });
                break;
            case GameRewardType.Item:
                    flyItems.Add(rewards.Items[index].ItemId);
                    flyTrans.Add(trans[index]);
                    flyNums.Add(rewards.Items[index].Value);

                    GameUserItemManager.Instance.AddItem(rewards.Items[index].ItemId, rewards.Items[index].Value, rewards.Items[index].TimeLimit);
                break;
            }
        }
        if (flyItems.Count > 0)
        {
            PlayFlyItems(flyItems, flyTrans, flyNums, endCb);
        }
        else
        {
            Timer.AddDelayFunc(1f, endCb);
        }
        m_submitReward = false;
    }
    /// <summary>
    /// Reactivates the HUD root so the flight is visible; subclasses add the animation.
    /// </summary>
    public virtual void PlayFlyItem(PurchasedItem item, Transform from, int num, Action endCb)
    {
        mUIObject.gameObject.SetActive(true);
        // An infinite heart has no fly to the bag, so its callback runs on the next frame.
        if (item == PurchasedItem.Item_InfiniteHeart)
        {
            Timer.AddDelayFunc(0f, endCb);
        }
    }

    /// <summary>
    /// Batch item flight hook; in this class it does nothing, including not calling endCb.
    /// </summary>
    public virtual void PlayFlyItems(List<PurchasedItem> items, List<Transform> froms, List<int> nums, Action endCb)
    {
    }

    public virtual void FlyItem(PurchasedItem item, Transform from, int num, Action endCb)
    {
    }

    public void PlayFlyEffect(HudFlyEffect effect, UISprite from, int addnum)
    {
        PlayFlyEffect(effect, from.transform, addnum);
    }

    /// <summary>
    /// Chooses the target icon and the number of sprites, then flies them from the source's screen
    /// position. Gold: above 100 it is a tenth capped at 20, so 500 gives 20; otherwise half, so 60
    /// gives 30 and 1 gives 0 (integer division). Heart: one sprite per heart. Pet point: above 100
    /// it is half capped at 20, so 300 gives 20; otherwise half, so 40 gives 20. Returns the inner
    /// overload's result.
    /// </summary>
    public float PlayFlyEffect(HudFlyEffect effect, Transform from, int addnum)
    {
        Camera cam = GlobalVars.cameraUI.GetComponent<Camera>();
        Vector2 frompos = UIToolkits.GetUIObjectScreenPos(from, cam);

        int flycount = 0;
        UISprite effectTarget = null;
        Vector2 topos = Vector2.zero;
        switch(effect)
        {
        case HudFlyEffect.Gold:
            topos = UIToolkits.GetUIObjectScreenPos(Gold.transform, cam);
            effectTarget = Gold;
            if(addnum > 100)
            {
                flycount = System.Math.Min(addnum / 10, 20);
            }
            else
            {
                flycount = addnum / 2;
            }
            break;
        case HudFlyEffect.Heart:
            topos = UIToolkits.GetUIObjectScreenPos(Heart.transform, cam);
            effectTarget = Heart;
            flycount = addnum;
            break;
        case HudFlyEffect.PetPoint:
            topos = UIToolkits.GetUIObjectScreenPos(PetPoint.transform, cam);
            effectTarget = PetPoint;
            if(addnum > 100)
            {
                flycount = System.Math.Min(addnum / 2, 20);
            }
            else
            {
                flycount = addnum / 2;
            }

            break;
        }
        string spriteName = effectTarget.spriteName;
        return PlayFlyEffect(spriteName, EffectSprite.UIBoardSpriteOnUI, effectTarget, frompos, topos, flycount);

    }

    /// <summary>
    /// Picks the sideways curve from the source's half of the screen and whether the target is
    /// higher on screen (screen y grows upward). A source on the right with the target above curves
    /// right, and a source on the left with the target above curves left. Sprites start 0.05 s
    /// apart, so 20 sprites span 0.95 s.
    /// </summary>
    public float PlayFlyEffect(string spriteName, EffectSprite flyEffectCase, UISprite effectTarget, Vector2 frompos, Vector2 topos, int flyCount)
    {
        var ret = 0f;
        var halfWidth = BaseApplication.BaseSingleton.Width / 2;
        string ItemRewardSideMove = string.Empty;
        if (frompos.x > halfWidth)
        {
            if (topos.y > frompos.y)
            {
                ItemRewardSideMove = "ItemRewardFlyRight";          
            }
            else
            {
                ItemRewardSideMove = "ItemRewardFlyLeft";
            }
        }
        else
        {
            if (topos.y > frompos.y)
            {
                ItemRewardSideMove = "ItemRewardFlyLeft";
            }
            else
            {
                ItemRewardSideMove = "ItemRewardFlyRight";
            }
        }

        // The returned value comes from the last AddFlyEffect call, or stays 0 when flyCount is 0.
        for (int i = 0; i < flyCount; ++i)
        {
            ret = FlyEffectManager.Singleton.AddFlyEffect(flyEffectCase, spriteName, ItemRewardSideMove,
                                                          frompos, topos, 0, 0.05f * i, delegate()
            {
                // Each arrival restarts the target's Animation if it has one; the null check
                // covers a target destroyed mid-flight.
                if(effectTarget == null)
                {
                    return;
                }
                Animation anim = effectTarget.GetComponent<Animation>();
                if(anim != null)
                {
                    anim.Rewind();
                    anim.Play();
                }
            });
        }
        return ret;
    }

    /// <summary>
    /// Sets both counters to their values without the gradual count.
    /// </summary>
    public void ImmediateUpdateCoinPetPoint()
    {
        m_coinNumber.SetNumberRapid(LocalUser.Current.Coins);
        m_campaionPointNumber.SetNumberRapid(LocalUser.Current.PetPoint);
    }

    /// <summary>
    /// Scales the main menu uniformly; UpdateItems resets its position but never its scale.
    /// </summary>
    public void SetScale(float scale)
    {
        m_mainMenu.transform.localScale = new Vector3(scale,scale,scale);
    }

    protected virtual void RefreshRiddleBtn()
    {
    }

    protected virtual void RefreshVideoADBtn()
    {
    }

    /// <summary>
    /// Ignored while another popup is open. With hearts at the maximum it only flashes the HeartMax
    /// colour tween, found through the fixed TopLeft/HeartBoard path. Otherwise it sets
    /// ClickedStageNumber to -1 before opening the no-more-hearts window as a sub-window.
    /// </summary>
    protected virtual void OnAddHeart()
    {
        if(BaseApplication.BaseSingleton.mCurGameState.GetPopUpWindow() != null)
        {
            return;
        }

        if(HeartManager.HeartCount == HeartManager.MaxHeartCount)
        {
            var hud_top_left = mUIObject.transform.Find("TopLeft");
            var heartBoard = hud_top_left.Find("HeartBoard");
            var heartMax = UIToolkits.FindChild(heartBoard, "HeartMax");
            var tweenColor = heartMax.GetComponent<TweenColor>();
            tweenColor.enabled = true;
            tweenColor.ResetToBeginning();
            tweenColor.PlayForward();
            return;
        }

        UINoMoreHearts.ClickedStageNumber = -1;
        Match3Application.Singleton.mCurGameState.PopUpSubWindow(UIWindowManager.Singleton.GetUIWindow<UINoMoreHearts>());
    }
}
