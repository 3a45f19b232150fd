/*
 * Holds, as a ScriptableObject asset, one AssetFrom choice per asset category, telling loading
 * code whether that category comes from Resources or from asset bundles. Instance loads the asset
 * named after the class from Resources and caches it. AllResources and AllBundle switch twelve
 * categories at once, and IsAllResources checks those same twelve. The shader choice is left out
 * of all three, so it changes only through the serialized asset.
 */
using UnityEngine;

namespace Peldatia.Base
{
    /// <summary>
    /// 每次游戏启动的时候资源如何加载
    /// </summary>
    public class LoadingSetting : ScriptableObject
    {
        /// <summary>
        /// Loaded from the shipped asset on the first read of Instance.
        /// </summary>
        static LoadingSetting _instance;

        /// <summary>
        /// Each AssetFrom field left unset in the asset holds Resource, the enum's first value.
        /// </summary>
        [SerializeField]
        AssetFrom _loadTable;

        [SerializeField]
        AssetFrom _loadUi;

        [SerializeField]
        AssetFrom _loadEffect;

        [SerializeField]
        AssetFrom _loadAudio;

        [SerializeField]
        AssetFrom _loadAudioMixer;

        [SerializeField]
        AssetFrom _loadFirmWareCode;

        [SerializeField]
        AssetFrom _loadFrameworkCode;

        [SerializeField]
        AssetFrom _loadGameCode;

        [SerializeField]
        AssetFrom _loadScene;

        [SerializeField]
        AssetFrom _loadAppearence;

        [SerializeField]
        AssetFrom _loadDatas;

        [SerializeField]
        AssetFrom _loadSetting;

        /// <summary>
        /// _loadShader is neither set by AllResources or AllBundle nor checked by IsAllResources,
        /// so it keeps whatever the asset holds.
        /// </summary>
        [SerializeField]
        AssetFrom _loadShader;
             
        /// <summary>
        /// Sets the twelve non-shader categories to Resource, after which IsAllResources returns
        /// true whatever _loadShader holds.
        /// </summary>
        public void AllResources()
        {
            _loadTable = AssetFrom.Resource;
            _loadUi = AssetFrom.Resource;
            _loadEffect = AssetFrom.Resource;
            _loadAudio = AssetFrom.Resource;
            _loadAudioMixer = AssetFrom.Resource;
            _loadFirmWareCode = AssetFrom.Resource;
            _loadFrameworkCode = AssetFrom.Resource;
            _loadGameCode = AssetFrom.Resource;
            _loadScene = AssetFrom.Resource;
            _loadAppearence = AssetFrom.Resource;
            _loadDatas = AssetFrom.Resource;
            _loadSetting = AssetFrom.Resource;
        }

        /// <summary>
        /// Returns false at the first of the twelve non-shader fields that is Bundle, and true only
        /// when all twelve are Resource.
        /// </summary>
        public bool IsAllResources()
        {
            if (_loadTable != AssetFrom.Resource) return false;
            if (_loadUi != AssetFrom.Resource) return false;
            if (_loadEffect != AssetFrom.Resource) return false;
            if (_loadAudio != AssetFrom.Resource) return false;
            if (_loadAudioMixer != AssetFrom.Resource) return false;
            if (_loadFirmWareCode != AssetFrom.Resource) return false;
            if (_loadFrameworkCode != AssetFrom.Resource) return false;
            if (_loadGameCode != AssetFrom.Resource) return false;
            if (_loadScene != AssetFrom.Resource) return false;
            if (_loadAppearence != AssetFrom.Resource) return false;
            if (_loadDatas != AssetFrom.Resource) return false;
            if (_loadSetting != AssetFrom.Resource) return false;
            return true;
        }

        /// <summary>
        /// Mirror of AllResources: sets the same twelve categories to Bundle and leaves _loadShader
        /// alone.
        /// </summary>
        public void AllBundle ()
        {
            _loadTable = AssetFrom.Bundle;
            _loadUi = AssetFrom.Bundle;
            _loadEffect = AssetFrom.Bundle;
            _loadAudio = AssetFrom.Bundle;
            _loadAudioMixer = AssetFrom.Bundle;
            _loadFirmWareCode = AssetFrom.Bundle;
            _loadFrameworkCode = AssetFrom.Bundle;
            _loadGameCode = AssetFrom.Bundle;
            _loadScene = AssetFrom.Bundle;
            _loadAppearence = AssetFrom.Bundle;
            _loadDatas = AssetFrom.Bundle;
            _loadSetting = AssetFrom.Bundle;
        }

        /// <summary>
        /// Unity's bool test on objects treats a null or destroyed cached asset as false, so the
        /// asset is loaded again. If Resources.Load finds no asset named LoadingSetting it returns
        /// null, and every read retries the load.
        /// </summary>
        public static LoadingSetting Instance { get { return _instance ? _instance : _instance = Resources.Load<LoadingSetting>(nameof(LoadingSetting)); } }

        /// <summary>
        /// Read-only views of the serialized fields; within this class only the two bulk setters
        /// write them.
        /// </summary>
        public AssetFrom GetLoadTable {  get { return _loadTable; }      }
        public AssetFrom GetLoadUi {  get { return _loadUi; } }
        public AssetFrom GetLoadEffect { get { return _loadEffect; } }
        public AssetFrom GetLoadAudio { get { return _loadAudio; } }
        public AssetFrom GetLoadAudioMixer {  get { return _loadAudioMixer; } }
        public AssetFrom GetLoadFirmWareCode { get { return _loadFirmWareCode; } }
        public AssetFrom GetLoadFrameworkCode { get { return _loadFrameworkCode; } }
        public AssetFrom GetLoadGameCode { get { return _loadGameCode; } }
        public AssetFrom GetLoadScene { get { return _loadScene; } }
        public AssetFrom GetLoadAppearence { get { return _loadAppearence; } }
        public AssetFrom GetLoadDatas { get { return _loadDatas; } }
        public AssetFrom GetLoadSetting { get { return _loadSetting; } }
        public AssetFrom GetLoadShader {  get { return _loadShader; } }
    }
}
