/// <summary>
/// Transition axis choice; Horizontal is 0, so it is the default.
/// </summary>
public enum TransitionDirection
{
    Horizontal,
    Vertical,
    Random
}
