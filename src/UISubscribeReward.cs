/*
 * Subscription reward popup: OnShow reads SubscribeManager's isClickReward to either play a
 * closed-gift animation first or show the reward board directly. Opening the gift swaps in the
 * reward board. Either reward button claims once per showing, then flies star, heart and colour
 * icons to their HUD targets, closing the popup when the star flight ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class UISubscribeReward : UIWindow
{
    private Transform boxBoard;
    private Transform openBoard;
    private Transform rewardBoard;

    //First Open Board
    private UIButton openBoxBtn;
    //Second Open Board
    private UIButton getRewardBtn;
    private UIButton loginRewardBtn;

    /// <summary>
    /// Only indices 1 to 3 of both icon arrays are read, as flight start points; the loops fill
    /// from ItemIcon1..4 and UISingleIcon1..4.
    /// </summary>
    private UISprite[] itemsIcon = new UISprite[4];
    private UISprite[] loginItemsIcon = new UISprite[5];
    private Transform boxIcon;

    /// <summary>
    /// Both reward handlers share this flag, so only one claim happens per showing; OnShow resets
    /// it and isClickOpen.
    /// </summary>
    private bool isClickReward = false;
    private bool isClickOpen = false;
    public override void OnCreate()
    {
        base.OnCreate();

        boxBoard = GetChildComponent<Transform>("BoxBoard");
        openBoard = GetChildComponent<Transform>("OpenBoard");
        rewardBoard = GetChildComponent<Transform>("RewardBoard");
        
        openBoxBtn = GetChildComponent<UIButton>("OpenBtn");
        AddChildComponentMouseClick("OpenBtn", OnClickOpenBox);
        getRewardBtn = GetChildComponent<UIButton>("GetRewardBtn");
        AddChildComponentMouseClick("GetRewardBtn", OnClickGetReward);
        loginRewardBtn = GetChildComponent<UIButton>("LoginRewardBtn");
        AddChildComponentMouseClick("LoginRewardBtn", OnClickLoginReward);

        boxIcon = GetChildComponent<Transform>("RewardIcon");

        for (int i = 0; i < itemsIcon.Length; i++)
        {
            itemsIcon[i] = GetChildComponent<UISprite>("ItemIcon" + (i + 1));
        }

        for (int i = 0; i < 4; i++)
        {
            loginItemsIcon[i] = GetChildComponent<UISprite>("UISingleIcon" + (i + 1));
        }
    }

    public override void OnShow()
    {
        base.OnShow();

        // The HUD buff board is shown after half a second; its score and colour buttons are later
        // used as flight targets.
        Timer.AddDelayFunc(0.5f, delegate() { ((CookyHudManager)HudManager.Instance).ShowBuffBoard(); });
        isClickReward = false;
        isClickOpen = false;
        openBoard.gameObject.SetActive(false);

        // With the manager's flag set, the gift must be opened before rewards appear; otherwise
        // they show at once.
        if(SubscribeManager.Instance.isClickReward)
        {
            rewardBoard.gameObject.SetActive(false);
            boxBoard.gameObject.SetActive(true);

            PlayBoxEffect();
        }
        else
        {
            boxBoard.gameObject.SetActive(false);
            rewardBoard.gameObject.SetActive(true);
        }
    }

    private void OnClickGetReward()
    {
        if (isClickReward == false)
        {
            isClickReward = true;
            SubscribeManager.Instance.GetSubscribeReward();
            var cookyHud = ((CookyHudManager)HudManager.Instance);
            // Only the star flight carries the close callback, so the popup closes when that
            // effect ends.
            FlyItem("ItemPreGame_Star_1", itemsIcon[1].transform, cookyHud.buffScoreBtn.transform, 1, delegate ()
            {
                LoginState.Instance.ClosePopUpWindow();
            });
            FlyItem("Item_InfiniteHeart_3", itemsIcon[2].transform, HudManager.Instance.Heart.transform, 1, null);
            FlyItem("ItemPreGame_AddEatColor_1", itemsIcon[3].transform, cookyHud.buffColorBtn.transform, 1, null);
        }
    }

    private void OnClickLoginReward()
    {
        if (isClickReward == false)
        {
            isClickReward = true;
            SubscribeManager.Instance.GetSubscribeReward();
            var cookyHud = ((CookyHudManager)HudManager.Instance);
            // Same sequence as OnClickGetReward, but the flights start from the login board's
            // icons.
            FlyItem("ItemPreGame_Star_1", loginItemsIcon[1].transform, cookyHud.buffScoreBtn.transform, 1, delegate ()
            {
                LoginState.Instance.ClosePopUpWindow();
            });
            FlyItem("Item_InfiniteHeart_3", loginItemsIcon[2].transform, HudManager.Instance.Heart.transform, 1, null);
            FlyItem("ItemPreGame_AddEatColor_1", loginItemsIcon[3].transform, cookyHud.buffColorBtn.transform, 1, null);
        }
    }

    private void OnClickOpenBox()
    {
        if (isClickOpen == false)
        {
            isClickOpen = true;
            // The boards swap only in the animation's callback, so the reward board stays hidden
            // until it finishes.
            FlyEffectManager.Singleton.AddTweenerAnim("SubscribeGiftOpen", boxIcon, 0, delegate ()
            {
                boxBoard.gameObject.SetActive(false);
                rewardBoard.gameObject.SetActive(true);
            });
        }
    }

    private void PlayBoxEffect()
    {
        // The open button stays hidden until the closing animation's callback, so the box cannot
        // be opened mid-animation.
        openBoxBtn.gameObject.SetActive(false);
        FlyEffectManager.Singleton.AddTweenerAnim("SubscribeGiftClose", boxIcon, 0.5f, delegate () { openBoxBtn.gameObject.SetActive(true); });
    }

    public void FlyItem(string item, Transform from, Transform to, int num, System.Action endCb)
    {
        Camera camera = UIWindowManager.Singleton.GetUIWindow<UIArchivement>().CurCamera;
        Vector2 fromPos = UIToolkits.GetUIObjectScreenPos(from, camera);
        Vector2 toPos = Vector2.zero;

        toPos = UIToolkits.GetUIObjectScreenPos(to, camera);
        int windowCenter = BaseApplication.BaseSingleton.Width / 2;
        string flyType = string.Empty;

        // Curve depends on origin side and target height: with Width 1080 the centre is 540, so an
        // origin at x 600 flying to a larger y uses ItemRewardFlyRight, and the same move from x
        // 400 uses ItemRewardFlyLeft.
        if (fromPos.x > windowCenter)
        {
            if (toPos.y > fromPos.y)
            {
                flyType = "ItemRewardFlyRight";
            }
            else
            {
                flyType = "ItemRewardFlyLeft";
            }
        }
        else
        {
            if (toPos.y > fromPos.y)
            {
                flyType = "ItemRewardFlyLeft";
            }
            else
            {
                flyType = "ItemRewardFlyRight";
            }
        }
        // Copies get a staggered value of 0.05 * i (0, 0.05, 0.1 for num 3), and each is passed
        // endCb.
        for (int i = 0; i < num; i++)
        {
            FlyEffectManager.Singleton.AddFlyEffect(EffectSprite.UISingleSpriteOnUI, item, flyType, new Vector3(fromPos.x, fromPos.y, 0f), new Vector3(toPos.x, toPos.y, 0f), 0, 0.05f * i, endCb);
        }
    }
}
