/*
 * Restores interrupted tutorial guide groups at startup and starts new guide groups when a
 * StartNewGuideGroupEvent arrives. OnStartup gets the guide and prison models, loads the guide
 * data, warms a pool of guide prefabs and then calls Startup directly. The same Startup is also
 * the pool's completion callback, and _startupDone lets only the first call do anything. Startup
 * swaps each running group for its table's reGuideIdOnBreak group and then emits a park level
 * change. A start event launches a coroutine that waits on delays, other guides and UI state
 * before the group is run.
 */
using System.Collections;
using System.Linq;
using Peldatia.Base;
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;

namespace Peldatia.Game
{
    public class GuideController : Controller
    {
        GuideModel GuideModel { get; set; }
        PrisonModel _prisonModel;
        /// <summary>
        /// Cleared in OnStartup and set by the first Startup call, so the second call (direct or
        /// from the pool) returns at once.
        /// </summary>
        bool _startupDone;

        public override void OnRegisterPersistentEvent()
        {
            base.OnRegisterPersistentEvent();
            // Every StartNewGuideGroupEvent is routed to OnStartNewGuideGroupEvent, which hands
            // the work to a coroutine.
            EventEmitter.Register(typeof(StartNewGuideGroupEvent), OnStartNewGuideGroupEvent);
        }


        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);
            GuideModel = GamePlayer.MainPlayer.GetModel(typeof(GuideModel)) as GuideModel;
            _prisonModel = GamePlayer.MainPlayer.GetModel(typeof(PrisonModel)) as PrisonModel;
            
            GuideModel.LoadGuideData();
            // Cleared before InitPool, so whichever Startup call comes first still runs.
            _startupDone = false;
            GameObjectPool.InitPool(new []{
                GuideLogicFactory.GetGuidePrefabPath(typeof(GuideLogic_UIClikDrag)),
                GuideLogicFactory.GetGuidePrefabPath(typeof(GuideLogic_SceneClick)),
                GuideLogicFactory.GetGuidePrefabPath(typeof(GuideLogic_Follow)),
                GuideLogicFactory.GetGuidePrefabPath(typeof(GuideLogic_SceneCg)),
                GuideLogicFactory.GetGuidePrefabPath(typeof(GuideLogic_UITalk)),
            },1,LoadingSetting.Instance.GetLoadUi, LoaderMgr.Priority.UI, LoaderMgr.Channel.UI, GameObjectPoolInflationType.Double, Startup);
            // Startup is also passed to the pool as its completion callback, so a flag keeps it
            // from running a second time.
            Startup(0);
        }

        void Startup(int code)
        {
            if (_startupDone)
            {
                return;
            }
            _startupDone = true;
            if (GuideModel.GuideData.runningGuideGroupIds.Count > 0)
            {
                // Copies the running ids into a pooled list that the using block releases, so the
                // loop reads a snapshot the model calls below can't change.
                using (var runningGuideGroupIds = CapacitiblePool<CapList<uint>>.Alloc(GuideModel.GuideData.runningGuideGroupIds.Count))
                {
                    runningGuideGroupIds.AddRange(GuideModel.GuideData.runningGuideGroupIds);
                    GuideModel.ClearRuningGuideGroup(false);
                    for(int i = 0, cnt = runningGuideGroupIds.Count; i < cnt; i++)
                    {
                        // Each interrupted group is swapped for the group its table row names in
                        // reGuideIdOnBreak. For example, running group 7 with reGuideIdOnBreak 5
                        // queues group 5, and if 5 is already finished its finish mark is reset
                        // first so it can run again. The data is saved once after the loop.
                        uint gid = Table<Tables.tGuideGroup>.FindItemByID(runningGuideGroupIds.ElementAt(i)).reGuideIdOnBreak;
                        if (GuideModel.GuideData.finishedGuideGroupIds.Contains(gid))
                        {
                            GuideModel.ResetFinishGuideGroup(gid);
                        }
                        GuideModel.AddGuideGroup(gid, false);
                    }
                    GuideModel.GuideData.SaveData(false);
                }
            }

            // Always emits level 0 here, whatever the saved state.
            EventCollection.ParkLevelChangeEvent.CurrentLevel = 0;
            EventEmitter.Emit(EventCollection.ParkLevelChangeEvent);
        }

        void OnStartNewGuideGroupEvent(Event @event)
        {
            // The coroutine runs on the shared CoroutineManager singleton.
            SingletonBehaviour<CoroutineManager>.Instance.StartCoroutine(StartGuideGroup(@event));
        }

        /// <summary>
        /// 开始播新手指引
        /// </summary>
        IEnumerator StartGuideGroup(Event @event)
        {
            // The cast relies on this handler being registered only for StartNewGuideGroupEvent;
            // any other type yields null and fails on the next line.
            var ev = @event as StartNewGuideGroupEvent;

            yield return new WaitForSeconds(ev.EventRecord.TableData.delay);

            // Counts running groups whose table row is not marked alone. The loop then re-counts
            // at each end of frame while more than one remains, so with groups A and B both not
            // alone it waits until one of them leaves the running set.
            int cnt = 0;
            foreach (var guide in GuideModel.GuideData.runningGuideGroupIds)
            {
                if (!Table<Tables.tGuideGroup>.FindItemByID(guide).alone)
                {
                    cnt += 1;
                }
            }

            while (cnt > 1)
            {
                yield return new WaitForEndOfFrame();
                cnt = 0;
                foreach (var guide in GuideModel.GuideData.runningGuideGroupIds)
                {
                    if (!Table<Tables.tGuideGroup>.FindItemByID(guide).alone)
                    {
                        cnt += 1;
                    }
                }
            }

            // Without delayShow the group runs now. Otherwise it waits until the full-screen UI
            // layer has no children and the riot state is Peace.
            if (!ev.EventRecord.TableData.delayShow)
            {
                StartRunGuide(ev);
                yield break;
            }
            while (UIManager.UILayerRoot[eUILayerType.FullScreen].childCount > 0 || _prisonModel.GerRiotState() != RiotState.Peace)
            {
                yield return new WaitForEndOfFrame();
            }
            StartRunGuide(ev);
        }

        private void StartRunGuide(StartNewGuideGroupEvent ev)
        {
            // The group runs only if it is still in the running set after all the waits; if it was
            // removed meanwhile, nothing happens.
            if(GuideModel.GuideData.runningGuideGroupIds.Contains(ev.EventRecord.TableData.id))
            {
                if (ev.EventRecord.TableData.hideModule != null)
                {
                    foreach (int ehr in ev.EventRecord.TableData.hideModule)
                    {
                        // Each hideModule entry is cast to SystemEntry and that system is exited
                        // before the guide starts.
                        ControllerManager.ExitSystem((SystemEntry)ehr);
                    }
                }
                GuideLogicFactory.RunGuideGroup(ev.EventRecord, ev.FinishCallback);

                // For a patient check-in event, the camera zooms to that entity's position and
                // keeps its offset.
                var e = ev.EventRecord.Event as SpPatientCheckInEvent;
                if(e != null)
                {
                    EventCollection.CameraZoomTargetEvent.targetPos = e.entity.GameObject.transform.position;
                    EventCollection.CameraZoomTargetEvent.zoomType = CameraZoomType.NormalZoom;
                    EventCollection.CameraZoomTargetEvent.keepOffset = true;
                    EventEmitter.Emit(EventCollection.CameraZoomTargetEvent);
                }
            }
        }
    }
}
