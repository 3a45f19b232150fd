/*
 * Static helpers shared across game code. They cover clip lookup by name in an Animator's
 * controller, scaling fixed-point integers to floats, vector geometry (projecting a point onto a
 * line, rotating about an axis, look-at and body angles), and drawing unique random integers.
 * Other helpers assign atlas sprites to UI Images, parse HTML colour strings, and set the
 * patcher's initial progress. The helpers share no state; the public static fields and the
 * UIPatcherView value are the only data held outside a call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Vector4 = UnityEngine.Vector4;
using Peldatia.FirmWare;
using Peldatia.Framework;

namespace Peldatia.Game
{
    /// <summary>
    /// Preserve keeps Unity's managed code stripping from removing this class and its members when
    /// they are reached only through reflection.
    /// </summary>
    [Preserve]
    public static class GameKits
    {
        /// <summary>
        /// 三消区域的顶部到底部时间
        /// </summary>
        public static float Sustain = 2f;

        public static float ToShow = 1f;
        
        /// <summary>
        /// pve游戏品质
        /// </summary>
        public const int PVEQuality = 10; 

        public static class AnimatorT
        {
            /// <summary>
            /// 判断Animator控制器中是否有某个动画
            /// </summary>
            /// <param name="animator">动画管理器</param>
            /// <param name="clipName">动画名</param>
            /// <returns></returns>
            public static bool CheckClipInAnimator(Animator animator, string clipName) {
                // A null animator or an empty name returns false before the controller is touched.
                if (animator == null || string.IsNullOrEmpty(clipName)) {
                    return false;
                }
                RuntimeAnimatorController aniController = animator.runtimeAnimatorController;
                // The search compares clip asset names, not state names, across every clip the
                // controller references.
                for (int i = 0; i < aniController.animationClips.Length; i++) {
                    if (aniController.animationClips[i].name == clipName) {
                        return true;
                    }
                }
                return false;
            }
            
            /// <summary>
            /// Returns -1 when no clip of that name exists.
            /// </summary>
            public static int GetClipFrameCount(Animator animator, string clipName) {
                int frameCount = -1;
                AnimationClip clip = GetAnimationClip(animator, clipName);
                if (clip != null) {
                    // The result is rounded up. A 30 fps clip 1.02 s long gives 30.6, so 31
                    // frames.
                    frameCount = Mathf.CeilToInt(clip.frameRate * clip.length);
                }
                return frameCount;
            }
            
            /// <summary>
            /// Returns the first clip in the controller's list whose name matches exactly, or null.
            /// GetClipFrameCount relies on that null.
            /// </summary>
            public static AnimationClip GetAnimationClip(Animator animator, string clipName) {
                if (animator == null || string.IsNullOrEmpty(clipName)) {
                    return null;
                }
                RuntimeAnimatorController aniController = animator.runtimeAnimatorController;
                for (int i = 0; i < aniController.animationClips.Length; i++) {
                    if (aniController.animationClips[i].name == clipName) {
                        return aniController.animationClips[i];
                    }
                }
                return null;
            }
        }
        
        public static class Math{
            /// <summary>
            /// Reads an integer stored in thousandths, so 1500 becomes 1.5.
            /// </summary>
            public static float Get0001Value(uint value)
            {
                return value * 0.001f;
            }

            public static float Get0001Value(int value){
                return value * 0.001f;
            }

            /// <summary>
            /// Reads an integer stored in ten-thousandths, so 2500 becomes 0.25.
            /// </summary>
            public static float Get00001Value(int value)
            {
                return value * 0.0001f;
            }

            public static float Get00001Value(uint value)
            {
                return value * 0.0001f;
            }

            /**
             *
             * 已知一条射线的方向n和这条射线经过的一个点a， 和空间中的另一个点p，
             * 求:空间中的点p 在射线上的垂足p1。
             * [p1 = (a - p)  - (n x (a - p)) x n]
             * [p1 = (a - p) + ((p - a) x n) x n]
             */
            public static Vector3 CalcProjection(Vector3 p, Vector3 a, Vector3 n) {
                Vector3 result;
                // tmp is the squared length of n, which is divided out so n need not be normalised
                // but must be nonzero. For example, n = (2,0,0), a = origin and p = (3,4,0) give
                // (3,0,0).
                float tmp = n.x * n.x + n.y * n.y + n.z * n.z;
                result.x = (n.x * n.y * p.y + n.y * n.y * a.x - n.x * n.y * a.y + n.x * n.z * p.z + n.z * n.z * a.x - n.x * n.z * a.z + n.x * n.x * p.x) / tmp;
                result.y = (n.y * n.z * p.z + n.z * n.z * a.y - n.y * n.z * a.z + n.y * n.x * p.x + n.x * n.x * a.y - n.x * n.y * a.x + n.y * n.y * p.y) / tmp;
                result.z = (n.x * p.x * n.z + n.x * n.x * a.z - n.x * a.x * n.z + n.y * p.y * n.z + n.y * n.y * a.z - n.y * a.y * n.z + n.z * n.z * p.z) / tmp;
                return result;
            }
            /// <summary>
            /// 位置, 轴心, 旋转角度
            /// </summary>
            /// <param name="position"></param>
            /// <param name="center"></param>
            /// <param name="axis"></param>
            /// <param name="angle"></param>
            /// <returns></returns>
            public static Vector3 RotateRound(Vector3 position, Vector3 center, Vector3 axis, float angle) {
                // AngleAxis takes degrees. The offset from center is rotated, then center is added
                // back; (1,0,0) about the origin on the up axis by 90 gives (0,0,-1).
                Vector3 vector = Quaternion.AngleAxis(angle, axis) * (position - center);
                return center + vector;
            }
            
            /// <summary>
            /// 获得随机数
            /// </summary>
            /// <param name="min"></param>
            /// <param name="max"></param>
            /// <param name="count"></param>
            /// <returns></returns>
            public static List<int> GetRandomUniqueNumbers(int min, int max, int count)
            {
                // The range includes both ends, so min 1 and max 3 offer three numbers and a count
                // of 4 throws.
                if (count > (max - min + 1))
                    throw new ArgumentException("请求的数量超过了指定范围内的可用数字数量。");

                List<int> numbers = new List<int>();
                System.Random random = new System.Random();

                // Repeats are drawn again until count distinct values are collected, kept in draw
                // order. A count of zero or less returns an empty list.
                while (numbers.Count < count)
                {
                    // Next excludes its upper bound, hence max + 1 to make max reachable.
                    int randomNumber = random.Next(min, max + 1);
                    if (!numbers.Contains(randomNumber))
                    {
                        numbers.Add(randomNumber);
                    }
                }

                return numbers;
            }
        }

        /// <summary>
        /// 获取旋转角
        /// </summary>
        /// <param name="originalObj"></param>
        /// <param name="targetPoint"></param>
        /// <returns></returns>
        public static Vector3 GetLookAtEuler(Transform originalObj, Vector3 targetPoint)
        {
            Vector3 dir = targetPoint - originalObj.position;
            // A target at the object's own position has no direction, so zero angles are returned
            // instead of calling LookRotation with a zero vector.
            if (dir == Vector3.zero)
            {
                return Vector3.zero;
            }

            // Euler angles come back in degrees, each in the range 0 to 360.
            return Quaternion.LookRotation(dir).eulerAngles;
        }

        /// <summary>
        /// 获取身体转动角
        /// </summary>
        /// <param name="body"></param>
        /// <param name="child"></param>
        /// <param name="targetPoint"></param>
        /// <returns></returns>
        public static Vector3 CalcBodyRotate(Transform body, Transform child, Vector3 targetPoint)
        {
            Vector3 result = GetLookAtEuler(body, targetPoint);
            // Vector3.Angle is unsigned (0 to 180), so the offset is added to the yaw whichever
            // side the child faces.
            var angle = Vector3.Angle(child.forward, body.forward);
            result.y += angle;
            return result;
        }

        public static void SetResIcon(uint id, Image image,bool isNative = true)
        {
        }

        public static void SetQualityToIcon(int quality, Image bg, string viewName)
        {
            // The sprite name is built from the number, so quality 3 looks up
            // "icon_streamer_quality_3" in the atlas named by viewName.
            var picName = "icon_streamer_quality_" + quality;
            var sp = AtlasMgr.GetSprite(viewName, picName);
            bg.sprite = sp;
        }

        public static void SetCommonImg(string name, Image img, bool isNative = false)
        {
            // The atlas name is passed as an empty string; AtlasMgr decides where such a name is
            // searched.
            img.sprite = AtlasMgr.GetSprite(string.Empty, name);
            if (isNative)
            {
                img.SetNativeSize();
            }
        }

        public static void SetResIcon(string atlasName, string iconName, Image icon,bool isNative = false)
        {
            // When isNative is set, SetNativeSize resizes the Image to the new sprite's pixel
            // size.
            icon.sprite = AtlasMgr.GetSprite(atlasName, iconName);
            if (isNative)
            {
                icon.SetNativeSize();
            }
        }

        public static Color GetColor(this string rgb)
        {
            // Accepts forms such as "#RRGGBB", "#RRGGBBAA" or colour names like "red". The success
            // flag is discarded, so whatever the out value holds after parsing is returned.
            ColorUtility.TryParseHtmlString(rgb, out var color);
            return color;
        }
        
        public static void SetGameLoading( float value )
        {
            // Writes straight into a static on UIPatcherView, so the value is read by that view
            // rather than kept here.
            UIPatcherView.InitialProgressBar = value;
        }
    }
}
