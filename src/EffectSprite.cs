/// <summary>
/// How a flying sprite is drawn.
/// </summary>
public enum EffectSprite
{
    UISingleSpriteOnUI,
    UIBoardSpriteOnUI,
}
