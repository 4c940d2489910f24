using UnityEngine;

/// <summary>
/// The window that opens (or buys) the piggy bank.
/// </summary>
public class UIPiggyBreak : UIWindow
{
    const int SlotCount = 4;

    public override void OnCreate()
    {
        AddChildComponentMouseClick("OpenBtn", OnOpenClick);
        AddChildComponentMouseClick("CloseBtn", delegate
        {
            LoginState.Instance.ClosePopUpWindow(true, false);
        });
    }

    public override void OnShow()
    {
        PiggyManager piggy = PiggyManager.Instance;
        GetChildComponent<UILabel>("LabelPrice").text = piggy.CurrType == PiggyType.Free ? Localization.Get("Piggy_Open_Free") : "$" + piggy.GetPiggyPrice();
        var rewards = piggy.GetPiggyRewards().Items;
        for (int i = 0; i < SlotCount; i++)
        {
            Transform slot = GetChildComponent<Transform>("Reward" + (i + 1));
            slot.gameObject.SetActive(i < rewards.Count);
            if (i < rewards.Count)
            {
                UIMission.RefreshReward(slot, rewards[i]);
            }
        }
    }

    void OnOpenClick()
    {
        PiggyManager piggy = PiggyManager.Instance;
        if (piggy.CurrType == PiggyType.Free)
        {
            piggy.OpenFreePiggy();
            Close();
            return;
        }
        // The paid tiers' products are named after them in the store's catalogue: "PiggyLevel1" and on.
        int payIndex = PaymentManager.GetInstance().GetPaymentItemByName("Piggy" + piggy.CurrType).PayIndex;
        PaymentManager.GetInstance().BuyItem(payIndex, delegate
        {
            foreach (var item in piggy.GetRewardItem())
            {
                GameUserItemManager.Instance.AddItem(item.Key, item.Value);
            }
            PaymentManager.GetInstance().AddCoins(piggy.CurrCoin, true);
            piggy.OpenPiggy();
            Close();
        });
    }

    /// <summary>
    /// Closes this window and the bank's windows under it, which showed the opened tier, and redraws the HUD's
    /// board for the next tier.
    /// </summary>
    void Close()
    {
        LoginState.Instance.ClosePopUpWindow(false, true);
        ((CookyHudManager)HudManager.Instance).RefreshPiggyBoard();
    }
}
