// Stand-in for the DragonBones Unity runtime: an armature component whose animation player keeps
// the named animations, the one playing and its progress. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace DragonBones
{
    public class AnimationData
    {
        public float duration;
    }

    public class Animation
    {
        public float timeScale = 1f;
        public Dictionary<string, AnimationData> animations = new Dictionary<string, AnimationData>();
        public List<string> animationNames = new List<string>();
        public string lastAnimationName;
        public float progress;

        public void Play(string animationName, int playTimes)
        {
            GotoAndPlayByProgress(animationName, 0f, playTimes);
        }

        public void GotoAndPlayByProgress(string animationName, float progress, int playTimes)
        {
            if (!animations.ContainsKey(animationName)) return;
            lastAnimationName = animationName;
            this.progress = progress;
        }
    }

    public class UnityArmatureComponent : MonoBehaviour
    {
        public Animation animation = new Animation();
    }
}
