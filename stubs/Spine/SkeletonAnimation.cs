// Stand-in for the Spine runtime's SkeletonAnimation: a plain renderer holding the animation name,
// loop flag and skeleton colour the game sets; it draws nothing.
using UnityEngine;

namespace Spine
{
    public class Skeleton
    {
        public float r = 1, g = 1, b = 1, a = 1;
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : UnityEngine.MonoBehaviour
    {
        public Spine.Skeleton skeleton = new Spine.Skeleton();
        public bool loop;
        [UnityEngine.SerializeField] private string animationName;
        public string AnimationName { get { return animationName; } set { animationName = value; } }
    }
}
