/// <summary>
/// Transition phase; In is 0 and Out is 1.
/// </summary>
public enum TransitionType
{
    In,
    Out
}
