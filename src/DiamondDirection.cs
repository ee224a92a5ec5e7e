/// <summary>
/// Diamond direction choice; Inward is 0, so it is the default.
/// </summary>
public enum DiamondDirection
{
    Inward,
    Outward,
    Random
}
