/// <summary>
/// The game's items. A name doubles as the item's sprite name, and its number keys the "ItemName<n>" text.
/// </summary>
public enum PurchasedItem
{
    None,
    ItemAfterGame_PlusStep,
    ItemAfterGame_PlusBombTime,
    ItemAfterGame_PlusBombTimeAndStep,
    ItemPreGame_AddEatColor,
    Item_AddOneHeart,
    Item_InfiniteHeart,
    Item_Challenge,
    ItemDrawChance,
}
