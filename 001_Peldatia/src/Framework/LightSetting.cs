/*
 * Holds the scene night-lighting values in an asset that is loaded lazily from Resources at
 * "settings/LightSetting" through Instance. Nothing reaches the shaders until ApplyLight copies
 * all four fields into global shader properties. Every material that reads those globals then sees
 * the same values.
 */
using UnityEngine;

namespace Peldatia.Framework
{
    
    [CreateAssetMenu(fileName = "LightSetting", menuName = "ScriptableObjects/LightSetting", order = 0)]
    public class LightSetting : ScriptableObject
    {
        private static LightSetting _instance;

        /// <summary>
        /// Property names are turned into integer IDs once, so ApplyLight does no string lookup per
        /// call.
        /// </summary>
        private static readonly int _nightColor = Shader.PropertyToID("_NightColor");
        private static readonly int _nightEffect = Shader.PropertyToID("_NightEffect");
        private static readonly int _brightness = Shader.PropertyToID("_Brightness");
        private static readonly int _nightContrast = Shader.PropertyToID("_NightContrast");
        
        [Header("游戏场景光照颜色")]
        public Color NightColor = new Color(0.1f, 0.1f, 0.1f);
        
        [Header("游戏场景光照效果")]
        [Range(0, 1)]
        public float NightEffect = 0;
        
        [Header("游戏场景光照亮度")]
        [Range(0, 1)]
        public float Brightness = 1;
        
        [Header("游戏场景光照对比度")]
        [Range(0, 1)]
        public float NightContrast = 1.0f;
        
        public static LightSetting Instance
        {
            get
            {
                // If the asset is absent, Load returns null and the load is tried again on every
                // access. Unity's null check also treats a destroyed asset as null.
                if (_instance == null)
                    _instance = Resources.Load<LightSetting>("settings/LightSetting");
                return _instance;
            }
        }

        public void ApplyLight()
        {
            // These are plain copies, so any field changed after this call stays invisible to
            // shaders until ApplyLight runs again.
            Shader.SetGlobalColor(_nightColor, NightColor);
            Shader.SetGlobalFloat(_nightEffect, NightEffect);
            Shader.SetGlobalFloat(_brightness, Brightness);
            Shader.SetGlobalFloat(_nightContrast, NightContrast);
        }
        
    }
}
