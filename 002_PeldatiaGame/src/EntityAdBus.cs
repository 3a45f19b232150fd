/*
 * A bus that delivers a batch of prison data entries for an ad. BusCreate queues the entries and
 * starts creation. Update then spawns roughly one entry per second by raising the shared
 * prison-creation event tagged with this bus, and sends the bus down its exit path once the queue
 * is empty. Entry and exit paths are found in the waypoint manager under the names in the tAD row
 * for ConfigId, and finishing the entry path calls InvokeCallBack.
 */
using System.Collections.Generic;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using UnityEngine;
using SWS;
using System.Linq;
using DG.Tweening;
using PathManager = SWS.PathManager;

namespace Peldatia.Game
{
    public class EntityAdBus : EntityCar
    {
        private tAD _adConfig;
        private List<PrisonData> _prisonData;
        private Queue<PrisonData> _prisonWaitForCreat = new Queue<PrisonData>();
        private bool _creating = false;

        public bool IsCreating => _creating;

        public override void BindObject(GameObject go)
        {
            base.BindObject(go);
            _adConfig = Table<tAD>.FindItemByID(ConfigId);
            _carSpeed = 20;
            if (_adConfig == null)
            {
                ULogger.Error(2, "Can't find AD config with ID: " + ConfigId);
                return;
            }
        }

        protected override void GetPathManager()
        {
            base.GetPathManager();

            var config = Table<tAD>.FindItemByID(ConfigId);
            var pathMgr = Peldatia.Framework.SceneMgr.CurSceneRoot.gameObject.FindByPath("Map/Waypoint Manager");
            entryPath = pathMgr.FindByType<PathManager>(config.carEntryPath);
            exitPath = pathMgr.FindByType<PathManager>(config.carExitPath);
        }

        public override void Update(float delta)
        {
            base.Update(delta);
            if (_creating)
            {
                if (_prisonWaitForCreat.Count <= 0)
                {
                    _creating = false;
                    ExitPath();
                }
                // carTime counts seconds since the last spawn. When it reaches one second, an
                // entry is dequeued and turned into a creation event, and the counter restarts at
                // zero, dropping any overshoot.
                if (carTime >= 1)
                {
                    PrisonData data = _prisonWaitForCreat.Dequeue();
                    CreatePatient(data);
                    carTime = 0;
                }
                else
                {
                    carTime += delta;
                }
            }
        }

        public void BusCreate(List<PrisonData> prisonData)
        {
            _prisonData = prisonData;
            // The Queue constructor copies the list, so later edits to the caller's list do not
            // change what is spawned.
            _prisonWaitForCreat = new Queue<PrisonData>(_prisonData);
            _creating = true;
        }

        private void CreatePatient(PrisonData prisonData)
        {
            var dataList = new List<PrisonData>() { prisonData };
            // The event object is shared, so its fields are overwritten before each emit. byBus is
            // cleared so handlers see only this ad bus as the source.
            EventCollection.PrisonCreatEvent.prisonData = dataList;
            EventCollection.PrisonCreatEvent.byAdBus = this;
            EventCollection.PrisonCreatEvent.byBus = null;
			EventEmitter.Emit(EventCollection.PrisonCreatEvent);
        }

        protected override void OnEntryFinish()
        {
            base.OnEntryFinish();
            InvokeCallBack();
        }

        public override void Free()
        {
            _adConfig = null;
            _prisonData = null;
            _prisonWaitForCreat.Clear();
            base.Free();
        }
    }

}
