using System;

/// <summary>
/// The pop-up shown when the player has no hearts left: the time to the next heart and a refill for coins.
/// </summary>
public class UINoMoreHearts : UIWindow
{
    /// <summary>The stage the player tried to play; -1 when opened from the HUD.</summary>
    public static int ClickedStageNumber;

    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("RefillBtn", OnRefill);
        AddChildComponentMouseClick("CloseBtn", () => BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow());
    }

    /// <summary>Takes the riddle screen's dark off when this pop-up was opened from there.</summary>
    public override void OnCloseWindow()
    {
        base.OnCloseWindow();
        if (GlobalVars.CurAppFlow == TAppFlow.RiddleScreen)
        {
            UIRiddle.Back();
        }
    }

    public override void OnShow()
    {
        base.OnShow();
        GetChildComponent<UILabel>("PriceTxt").text = RefillPrice.ToString();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        HeartManager.RefreshHeart();
        TimeSpan left = HeartManager.GetHeartTime.AddSeconds(HeartManager.GetHeartInterval()) - GlobalVars.TimeUtcNow;
        GetChildComponent<UILabel>("TimeTxt").text = StringHelper.GetTimeCountDownString(left);
    }

    /// <summary>Each missing heart costs an Item_AddOneHeart's price.</summary>
    int RefillPrice
    {
        get { return CapsConfig.GetItemPrice(PurchasedItem.Item_AddOneHeart) * (HeartManager.MaxHeartCount - HeartManager.HeartCount); }
    }

    /// <summary>Fills the hearts for coins, then goes back to the stage tried; with too few coins the coin store opens.</summary>
    void OnRefill()
    {
        State state = BaseApplication.BaseSingleton.mCurGameState;
        if (!PaymentManager.GetInstance().ConsumeCoins(RefillPrice))
        {
            state.PopUpStoreUI(UIStore.StoreTab.COIN);
            return;
        }
        HeartManager.HeartCount = HeartManager.MaxHeartCount;
        state.ClosePopUpWindow();
        if (ClickedStageNumber > 0)
        {
            MapController.Instance.ClickStage(ClickedStageNumber);
        }
    }
}
