/// <summary>
/// The festival events; None while no festival is chosen.
/// </summary>
public enum FestivalType
{
    None,
    Halloween,
    Christmas,
}
