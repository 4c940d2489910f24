/// <summary>
/// The game skins that one code base builds; the skin picks version numbers, ad slots and art.
/// </summary>
public enum SkinName
{
    ComeOnCooky,
    CandyWorld,
    FishCrush,
    CookieBlast,
    DessertCrush,
    JewelMania,
    CandyMania,
    FarmCrush,
    JellyJam,
    FruitBlast,
    JewelCrush,
}
