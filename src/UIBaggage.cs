using System;

/// <summary>
/// The bag: the player's items and their counts, in labels "{item}Txt".
/// </summary>
public class UIBaggage : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("CloseBtn", () => BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow());
    }

    public override void OnShow()
    {
        base.OnShow();
        foreach (PurchasedItem item in Enum.GetValues(typeof(PurchasedItem)))
        {
            if (item != PurchasedItem.None)
            {
                GetChildComponent<UILabel>(item + "Txt").text = GameUserItemManager.Instance.GetItemCount(item).ToString();
            }
        }
    }
}
