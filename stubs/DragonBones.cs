// Stand-in for DragonBones' Unity runtime: the armature keeps which animation plays.
using System.Collections.Generic;
using UnityEngine;

namespace DragonBones
{
    public class UnityArmatureComponent : MonoBehaviour
    {
        public List<string> animationNames = new List<string>();
        private Animation _animation;

        public Animation animation => _animation ??= new Animation { animationNames = animationNames };
    }

    public class Animation
    {
        public List<string> animationNames;
        public string lastAnimationName;

        /// <summary>
        /// Only the name is kept here; playTimes is ignored and nothing animates.
        /// </summary>
        public void Play(string animationName, int playTimes) => lastAnimationName = animationName;

        public void Stop(string animationName)
        {
            if (lastAnimationName == animationName)
            {
                lastAnimationName = null;
            }
        }
    }
}
