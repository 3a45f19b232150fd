/*
 * Extension for polling an Animator state on layer 0, reporting its progress and firing a callback
 * once it nears completion.
 */
using UnityEngine;

namespace Peldatia.Game
{
    public static  partial class GameExtension
    {
        /// <summary>
        /// 检测动画是否结束
        /// </summary>
        /// <param name="aniName">动画名称</param>
        /// <param name="callback">播放完成回调</param>
        /// <returns>当前动画的归一化播放进度，未在播放该动画时返回0</returns>
        public static float CheckAniOver(this Animator animator, string aniName, System.Action callback = null)
        {
            Animator animatorTemp = animator;
            if (animatorTemp == null || string.IsNullOrEmpty(aniName))
            {
                return 0;
            }
            // Only layer 0 is read, so states on other layers are never matched.
            AnimatorStateInfo stateInfo = animatorTemp.GetCurrentAnimatorStateInfo(0);
            if (stateInfo.IsName(aniName))
            {
                // The check runs again on every poll, so the callback fires on each call while the
                // state stays at or beyond 0.99.
                if (stateInfo.normalizedTime >= 0.99f)
                {
                    if (callback!= null)
                    {
                        callback();
                    }
                }
                // A looping state keeps counting past 1; for example, 2.3 means two loops plus 30%
                // of the third.
                return stateInfo.normalizedTime;
            }
            return 0;
        }
    }
}
