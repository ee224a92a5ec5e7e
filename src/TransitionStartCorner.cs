/// <summary>
/// Transition start corner; TopLeft is 0, and Random is 4.
/// </summary>
public enum TransitionStartCorner
{
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight,
    Random
}
