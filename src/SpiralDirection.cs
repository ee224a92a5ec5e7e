/// <summary>
/// Spiral direction choice; Clockwise is 0, so it is the default.
/// </summary>
public enum SpiralDirection
{
    Clockwise,
    CounterClockwise,
    Random
}
