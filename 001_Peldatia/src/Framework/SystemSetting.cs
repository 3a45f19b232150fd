/*
 * Keeps system-wide switches, audio distance and blend values, guide control and game entry
 * strings in one asset. Instance loads it lazily from Resources at "settings/SystemSetting" and
 * caches it, retrying while the load returns null.
 */
using System;
using UnityEngine;

namespace Peldatia.Framework
{
    public class SystemSetting : ScriptableObject
    {
        private static SystemSetting _instance;

        [Header("系统参数")] 
        public bool isOnlineGame = false;
        public bool EnableGM = false;

        [Range(0, 1)] 
        [Header("音频控制参数")] 
        public float SpatialBlend = 1f;

        public float MinDistance = 50;
        public float MaxDistance = 500;
        

        public static SystemSetting Instance
        {
            get
            {
                if (_instance == null)
                    _instance = Resources.Load<SystemSetting>("settings/SystemSetting");
                return _instance;
            }
        }

        /// <summary>
        /// HideInInspector only hides these fields in the editor; they are still serialized with
        /// the asset.
        /// </summary>
        [HideInInspector]
        [Header("Game入口")]
        public string ModulePath;

        [HideInInspector] 
        public string MDBPath;
        [HideInInspector] 
        public string PDBPath;
        
        [HideInInspector] public string EntryClass;
        [HideInInspector] public string Entry;
        
        [Header("引导控制")]
        public bool UseGuide = true;
    }
}
