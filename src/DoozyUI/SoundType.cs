namespace DoozyUI
{
    /// <summary>
    /// Sound groups; All is 0 and therefore the default value.
    /// </summary>
    public enum SoundType
    {
        All,
        UIButtons,
        UIElements
    }
}
