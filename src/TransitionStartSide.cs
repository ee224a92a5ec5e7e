/// <summary>
/// Transition start side; Top is 0, and Random is 4.
/// </summary>
public enum TransitionStartSide
{
    Top,
    Left,
    Bottom,
    Right,
    Random
}
