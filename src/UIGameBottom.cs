/// <summary>
/// The level's bottom bar: the continue items that the player holds.
/// </summary>
public class UIGameBottom : UIWindow
{
    static readonly PurchasedItem[] Items = { PurchasedItem.ItemAfterGame_PlusStep, PurchasedItem.ItemAfterGame_PlusBombTime };

    public override UIWindowManager.Anchor GetDefaultAnchor()
    {
        return UIWindowManager.Anchor.Bottom;
    }

    public override void OnShow()
    {
        base.OnShow();
        UpdateItemButtons();
    }

    /// <summary>Follows the counts while the level runs (a continue may use an item).</summary>
    public override void OnUpdate()
    {
        base.OnUpdate();
        UpdateItemButtons();
    }

    public void UpdateItemButtons()
    {
        foreach (PurchasedItem item in Items)
        {
            UnityEngine.Transform slot = GetChildComponent<UnityEngine.Transform>(item.ToString());
            UIToolkits.FindComponent<UISprite>(slot, "Icon").spriteName = item.ToString();
            UIToolkits.FindComponent<UILabel>(slot, "Num").text = GameUserItemManager.Instance.GetItemCount(item).ToString();
        }
    }
}
