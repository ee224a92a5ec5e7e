/*
 * Three gesture kinds; Tap is 0, so an unset value is Tap.
 */
namespace DoozyUI.Gestures
{
    public enum GestureType
    {
        Tap,
        LongTap,
        Swipe
    }
}
