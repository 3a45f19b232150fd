/*
 * Wraps the PlayableDirector on a cutscene object and routes its start, stop and timeline signals
 * to callbacks supplied by CGManager. Init must run before the other methods: it hooks the
 * director's played and stopped events, stores the notify callback and maps track stream names to
 * bindings. OnNotify passes every signal to the callback with a running index, then handles two
 * signal types. One loads assets and binds them to tracks, optionally pausing while it does; the
 * other pauses and requests an ad item. With input locked and cameras inside the cutscene, the
 * main camera is turned off on play and back on at stop.
 */
using System;
using System.Collections.Generic;
using Peldatia.Base;
using Peldatia.Framework;
using Peldatia.FirmWare;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Peldatia.Game
{
    public class CGController : MonoBehaviour, INotificationReceiver
    {
        private PlayableDirector _playableDirector;
        /// <summary>
        /// Keyed by stream name, so a later output with the same name overwrites an earlier one.
        /// Dynamic assets find their tracks here by the names in each asset info.
        /// </summary>
        private Dictionary<string, PlayableBinding> _playableBindingMap;

        /// <summary>
        /// Set on play. Stop re-enables the main camera only if play disabled it, so a cutscene
        /// without cameras never toggles it.
        /// </summary>
        private bool hideMainCam;

        /// <summary>
        /// Only incremented and never reset, so signals are numbered 0, 1, 2… over the object's
        /// lifetime.
        /// </summary>
        private int _notifyIndex = 0;
        private Action<int, INotification> _notifyCallback;

        public void Init(CgInfo cgInfo, Action startCallback, Action endCallback, Action<int, INotification> notifyCallback,
            bool lockInput)
        {
            _playableDirector = GetComponent<PlayableDirector>();
            _playableDirector.played += playableDirector =>
            {
                if (lockInput)
                {
                    // CGManager sets cgInfo.cgController to this controller before calling Init,
                    // so these are this cutscene's own cameras; each one is stacked onto the UI
                    // camera.
                    var cameraComponet = cgInfo.cgController.GetComponentsInChildren<Camera>();
                    if (cameraComponet != null)
                    {
                        foreach (var item in cameraComponet)
                        {
                            item.AddCameraToCameraStack(UINode.UiCamera);
                        }
                    }

                    // GetComponentsInChildren returns an empty array rather than null, so the
                    // length is checked to keep the main camera when the cutscene holds no camera.
                    hideMainCam = cameraComponet != null && cameraComponet.Length > 0;
                    if (hideMainCam)
                    {
                        EventCollection.MainCamEnableEvent.isEnable = false;
                        EventEmitter.Emit(EventCollection.MainCamEnableEvent);
                    }
                }

                // Runs after the camera handling, whether or not input is locked.
                startCallback?.Invoke();
            };
            _playableDirector.stopped += playableDirector =>
            {
                if (lockInput && hideMainCam)
                {
                    EventCollection.MainCamEnableEvent.isEnable = true;
                    EventEmitter.Emit(EventCollection.MainCamEnableEvent);
                }

                // Runs after the main camera is restored. From CGManager this is OnCGEnd, which
                // destroys this object.
                endCallback?.Invoke();
            };
            _notifyCallback = notifyCallback;

            _playableBindingMap = new Dictionary<string, PlayableBinding>();
            // Reads the outputs of the asset assigned to the director when Init runs.
            foreach (var playableBinding in _playableDirector.playableAsset.outputs)
            {
                _playableBindingMap[playableBinding.streamName] = playableBinding;
            }
        }

        public void Play()
        {
            _playableDirector.Play();
        }

        public void Pause()
        {
            _playableDirector.Pause();
        }

        public bool IsPause()
        {
            return _playableDirector.state == PlayState.Paused;
        }

        public void Continue()
        {
            // Moves the playhead 0.1 seconds past the paused time before resuming.
            _playableDirector.time += 0.1f;
            _playableDirector.Resume();
        }

        public void Stop()
        {
            _playableDirector.Stop();
        }

        public double CgDuration()
        {
            return _playableDirector.duration;
        }

        public double CgCurrentTime()
        {
            return _playableDirector.time;
        }


        public void OnNotify(Playable origin, INotification notification, System.Object context)
        {
            // The callback receives the index before it is incremented. A signal of neither
            // handled type reaches only the callback.
            _notifyCallback?.Invoke(_notifyIndex++, notification);

            if (notification is Signal_CreateDynamicAsset)
            {
                OnNotify_CreateDynamicAsset((Signal_CreateDynamicAsset)notification);
            }
            
            if (notification is Signal_AdCarPark)
            {
                OnNotify_CarParkFinish((Signal_AdCarPark)notification);
            }
        }
        
        private void OnNotify_CreateDynamicAsset(Signal_CreateDynamicAsset notification)
        {
            // With yield set, playback stays paused until every load reports back; the Parallel
            // completion then calls Continue.
            if (notification.yield)
            {
                Pause();
            }

            // Builds one loader function per asset info, in a pooled list sized to the list count.
            // Each function passes its load code to cb.
            CapList<Action<Action<int>>> funs = CapacitiblePool<CapList<Action<Action<int>>>>.Alloc(notification.assetInfos.Count);
            foreach (var assetInfo in notification.assetInfos)
            {
                funs.Add(cb =>
                {
                    LoaderMgr.LoadAsync(assetInfo.assetPath, LoadingSetting.Instance.GetLoadAppearence,
                        LoaderMgr.Channel.Generic, LoaderMgr.Priority.SCENE_DATA, false,
                        (code, assetsObject) =>
                        {
                            var go = GameObject.Instantiate(assetsObject) as GameObject;
                            // parentPath is resolved under this object. If no child matches, the
                            // instance is parented directly to this object.
                            var parent = transform.Find(assetInfo.parentPath);
                            go.transform.SetParent(parent != null ? parent : transform);
                            go.transform.InitLocal();
                            go.transform.localEulerAngles = Vector3.zero;
                            //更新elements
                            foreach (var bindingName in assetInfo.bindings)
                            {
                                // Only names present in the binding map are bound. An existing
                                // component of the track's output type is reused, or one is added,
                                // so the director gets a target of the right type.
                                if (_playableBindingMap.TryGetValue(bindingName, out var playableBinding))
                                {
                                    var componentToBind = go.GetComponent(playableBinding.outputTargetType);
                                    if (componentToBind == null)
                                        componentToBind = go.AddComponent(playableBinding.outputTargetType);
                                    _playableDirector.SetGenericBinding(playableBinding.sourceObject, componentToBind);
                                }
                            }

                            // Called after the instance is set up, so Parallel counts this asset
                            // as finished only once its bindings are in place.
                            cb(code);
                        });
                });
            }

            // The combined results are ignored; resuming depends only on the yield flag.
            AsyncHelper.Parallel(funs, _ =>
            {
                if (notification.yield)
                {
                    Continue();
                }
            });
        }

        private void OnNotify_CarParkFinish(Signal_AdCarPark notification)
        {
            // Nothing in this class resumes playback after this pause.
            Pause();
            EventCollection.ShowAdItemEvent.adId = notification.tableAdId;
            EventCollection.ShowAdItemEvent.adPushId = notification.tableAdPushId;
            EventCollection.ShowAdItemEvent.isShow = notification.isShow;
            EventEmitter.Emit(EventCollection.ShowAdItemEvent);
        }
    }
}
