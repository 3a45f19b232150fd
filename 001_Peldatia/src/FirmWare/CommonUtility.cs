/*
 * Platform checks that read Application.platform on each access; in the Unity Editor, all three
 * report false.
 */
using UnityEngine;

namespace Peldatia.FirmWare
{
    public static class CommonUtility
    {
        public static bool IsAndroid => Application.platform == RuntimePlatform.Android;

        public static bool IsIOS => Application.platform == RuntimePlatform.IPhonePlayer;

        public static bool IsWebGL => Application.platform == RuntimePlatform.WebGLPlayer;
    }
}
