/*
 * Measures the screen once, in the static constructor, and keeps the results in read-only static
 * properties. These hold the full screen size, the safe area size, whether the device counts as a
 * strange screen, and how far the screen's aspect ratio differs from the main canvas's reference
 * resolution. AdjustScreenPos turns a pixel position into a fraction of the screen size measured
 * at that time.
 */
using Peldatia.FirmWare;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.Framework
{
    public static class ScreenExtensions
    {
        private static Vector2 _standResolution;
        private static readonly Vector2 _portraitResolution;
        private static readonly Vector2 _landscapeResolution;

        public static Vector2 StandResolution
        {
            get { return _standResolution; }
            private set
            {
                if (_standResolution.x == 0 || _standResolution.y == 0)
                {
                    _standResolution.x = Screen.width;
                    _standResolution.y = Screen.height;
                }

                if (_standResolution.x < _standResolution.y)
                {
                    _standResolution = new Vector2(_standResolution.y, _standResolution.x);
                }
            }
        }

        public static Vector2 ScreenArea { get; }

        public static Vector2 SafeArea { get; }

        public static bool IsStrangeScreen { get; }

        public static bool ToAdaptor { get; }


        public static float StrangeHeight { get; }
        public static float StrangeWidth { get; }

        public static float HorizontalDiff { get; }
        public static float VerticalDiff { get; }

        public static float Ratio { get; }


        /// <summary>
        /// Runs on first access to any member and reads the CanvasScaler of UINode.MainCanvas, so
        /// the main canvas must exist before this class is first used.
        /// </summary>
        static ScreenExtensions()
        {
            StandResolution = new Vector2(Screen.width, Screen.height);
            _portraitResolution = new Vector2(320, 568);
            _landscapeResolution = new Vector2(568, 320);


            ScreenArea = new Vector2(Screen.width, Screen.height);
            // On the Windows player and editor, the safe area is taken as the whole screen.
            // Elsewhere, only the width and height of Screen.safeArea are kept, not its offset.
            if (Application.platform == RuntimePlatform.WindowsPlayer ||
                Application.platform == RuntimePlatform.WindowsEditor)
            {
                SafeArea = new Vector2(Screen.width, Screen.height);
            }
            else
            {
                SafeArea = new Vector2(Screen.safeArea.width, Screen.safeArea.height);
            }

            LogProxy.Log("屏幕信息", ScreenArea, SafeArea);

            // Only an iPhone player whose safe area differs from the screen size counts as a
            // strange screen.
            IsStrangeScreen = ScreenArea != SafeArea && Application.platform == RuntimePlatform.IPhonePlayer;

            var scaler = UINode.MainCanvas.GetComponent<CanvasScaler>();
            var res = scaler.referenceResolution;
            var resolitionSliceH = res.x;
            var resolitionSliceV = res.y;

            Ratio = resolitionSliceH / resolitionSliceV;

            var resolutionSliceHMax = Mathf.Max(resolitionSliceH, resolitionSliceV);
            var resolutionSliceHMin = Mathf.Min(resolitionSliceH, resolitionSliceV);
            
            float screenSliceHMax =Mathf.Max(Screen.height, Screen.width);
            float screenSliceHMin =Mathf.Min(Screen.height, Screen.width);


            var horizontalByResolution = Mathf.Abs(screenSliceHMax / screenSliceHMin);

            var horizontalByScreen = resolutionSliceHMax / resolutionSliceHMin;


            // Example: a reference of 1920x1080 and a screen of 2436x1125 give aspect ratios of
            // 1.778 and 2.165. StrangeWidth is then 1920 × (2.165/1.778 − 1) ≈ 419, and
            // StrangeHeight is 1080 × (1.778/2.165 − 1) ≈ −193. A screen with the reference's
            // aspect ratio gives 0 for both.
            StrangeWidth = resolutionSliceHMax * (horizontalByResolution / horizontalByScreen -
                                                  1f);

            var verticalByResolution = Mathf.Abs(resolutionSliceHMax / resolutionSliceHMin);

            var verticalByScreen = screenSliceHMax / screenSliceHMin;

            StrangeHeight = resolutionSliceHMin *
                            (verticalByResolution / verticalByScreen - 1f);
        }

        public static Vector2 AdjustScreenPos(this Vector2 screenPoint)
        {
            // Uses the size read at startup, so on a 1080x1920 screen the point (540, 960) becomes
            // (0.5, 0.5).
            var ret = new Vector2(screenPoint.x / ScreenArea.x, screenPoint.y / ScreenArea.y);
            return ret;
        }


        private static Vector2 ConvertLogic(float width, float height)
        {
            if (width > height)
            {
                var ratio = width / height;

                var x = Mathf.Lerp(width - _portraitResolution.y, width - _landscapeResolution.y, ratio);
                var y = Mathf.Lerp(height - _portraitResolution.x, height - _landscapeResolution.x, ratio);

                return new Vector2(x, y);
            }

            return new Vector2(width, height);
        }
    }
}
