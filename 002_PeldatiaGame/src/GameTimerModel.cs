/*
 * Keeps each scene's clock and offline value in the player's GameTimerData, scoped to a cached
 * current scene id. Init must run first to fetch the data and SceneModel, and SetCurSceneId must
 * run before the scene-scoped calls. A scene's clock entry is seeded from its table start_time
 * when it is first read. Writes go into the dictionary and save immediately. HasSceneChange
 * compares the cached id with SceneModel's current scene.
 */
using System.Collections.Generic;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
    public class GameTimerModel : Model
    {
        private SceneModel _sceneModel;
        private GameTimerData _curTimerData;
        /// <summary>
        /// Stays 0 until SetCurSceneId copies the scene id from SceneModel.
        /// </summary>
        private uint _curSceneId;


        public GameTimerModel(GamePlayer player) : base(player)
        {
        }

        public override void Init()
        {
            base.Init();
            _curTimerData = player.playerID.GetData<GameTimerData>();
            _sceneModel = player.GetModel(typeof(SceneModel)) as SceneModel;
        }

        /// <summary>
        /// Seeds only a missing entry, so accumulated time is never overwritten; the table row is
        /// looked up even when the entry already exists.
        /// </summary>
        private void AddNewSceneTime(uint sceneId)
        {
            var sceneCfg = Table<tScene>.FindItemByID(sceneId);

            if (!_curTimerData.sceneTimeDict.ContainsKey(sceneId))
            {
                _curTimerData.sceneTimeDict.Add(sceneId, sceneCfg.start_time);
            }
        }

        public long GetCurSceneTime()
        {
            return GetSceneTime(_curSceneId);
        }

        public void UpdateCurSceneTime(long deltaTime)
        {
            UpdateSceneTime(_curSceneId, deltaTime);
        }

        public void SetCurSceneTime(long time)
        {
            _curTimerData.sceneTimeDict[_curSceneId] = time;
            _curTimerData.SaveData();
        }

        /// <summary>
        /// The += needs an existing entry, so the scene must have been read through GetCurSceneTime
        /// first, otherwise the dictionary throws KeyNotFoundException.
        /// </summary>
        public void AddCurSceneTime(long time)
        {
            _curTimerData.sceneTimeDict[_curSceneId] += time;
            _curTimerData.SaveData();
        }

        private long GetSceneTime(uint sceneId)
        {
            AddNewSceneTime(_curSceneId);
            return _curTimerData.sceneTimeDict[sceneId];
        }

        private void UpdateSceneTime(uint sceneId, long deltaTime)
        {
            _curTimerData.sceneTimeDict[sceneId] += deltaTime;
            _curTimerData.SaveData();
        }

        public void UpdateCurSceneOfflineTime(long deltaTime)
        {
            UpdateOfflineTime(_curSceneId, deltaTime);
        }

        private void UpdateOfflineTime(uint sceneId, long deltaTime)
        {
            if (!_curTimerData.offLineTime.ContainsKey(sceneId))
            {
                _curTimerData.offLineTime.Add(sceneId, 0);
            }

            // Stores the passed value outright rather than adding to it; the Add above only
            // creates the key.
            _curTimerData.offLineTime[sceneId] = deltaTime;
            _curTimerData.SaveData();
        }

        public long GetCurOfflineTime()
        {
            return GetOfflineTime(_curSceneId);
        }

        private long GetOfflineTime(uint sceneId)
        {
            // A scene with no stored value reads as the current NowSeconds value, which is
            // returned without being saved.
            return _curTimerData.offLineTime.GetValueOrDefault(sceneId, DateTimeExtensions.NowSeconds());
        }

        public void SetCurSceneId()
        {
            _curSceneId = _sceneModel.CurSceneData.sceneId;
        }

        public bool HasSceneChange()
        {
            return _curSceneId != _sceneModel.CurSceneData.sceneId;
        }
    }
}
