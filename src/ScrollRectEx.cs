using UnityEngine.UI;

/// <summary>
/// A scroll view that can sit inside another one (a horizontal row of chapters inside the
/// vertical list of seasons).
/// </summary>
public class ScrollRectEx : ScrollRect
{
}
