using System;

namespace ChapterLikeResponse
{
    /// <summary>
    /// Only the shared envelope is read.
    /// </summary>
    [Serializable]
    public class RootObject : poco.BaseRootObject
    {
    }
}
