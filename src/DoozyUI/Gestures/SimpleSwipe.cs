namespace DoozyUI.Gestures
{
    /// <summary>
    /// Swipe direction; None is 0, so an unset value reads as None.
    /// </summary>
    public enum SimpleSwipe
    {
        None,
        Left,
        Right,
        Up,
        Down
    }
}
