/*
 * Plays AudioClips on pooled AudioSources grouped by AudioChannel and tracks each playback under a
 * generated ulong id. Init must run first: it builds every per-channel dictionary that PlaySound,
 * Stop and the channel queries index into, and parents one holder object per channel under
 * AudioGroup. PlaySound takes a free source of the channel or creates one, loads and starts the
 * clip, and when loop is positive starts a TimerMgr ticker whose count ends the playback. Stop
 * returns the source to the channel's free list and clears the record, which stays in
 * PlayingSoundDatas so the id can still be looked up.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DG.Tweening;
using Peldatia.Framework;
using Peldatia.FirmWare;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Peldatia.Framework
{
    /// <summary>
    /// 音频声道
    /// </summary>
    public enum AudioChannel
    {
        /// <summary>
        /// 录制音频
        /// </summary>
        Record,
        /// <summary>
        /// NPC
        /// </summary>
        Npc,
        /// <summary>
        /// 引导
        /// </summary>
        Guide,
        /// <summary>
        /// UI音频
        /// </summary>
        Ui,
        /// <summary>
        /// 玩家
        /// </summary>
        Player,
        /// <summary>
        /// 技能音效
        /// </summary>
        SkillEffect,
        /// <summary>
        /// 场景音效
        /// </summary>
        SceneEffect,
        /// <summary>
        /// 背景音乐
        /// </summary>
        Background
    }

    public static class AudioManager
    {
        private static GameObject _audioGroup;
        private static AudioListener _audioListener, _defaultAudioListener;

        /// <summary>
        /// 不同音频分类的播放根
        /// </summary>
        static CapDictionary<AudioChannel, Transform> AudioChannelRoot { get; set; }

        /// <summary>
        /// 不同音频类型的播放源，每种音频类型独占一组播放源。
        /// 从音频类型对应的播放源组选取一个空闲的播放源，若没有，则选取最早开始播放的一个。
        /// </summary>
        static CapDictionary<AudioChannel, List<AudioSource>> AudioChannelSources { get; set; }

        /// <summary>
        /// 每种音频可用音源
        /// </summary>
        static CapDictionary<AudioChannel, List<AudioSource>> AudioChannelFreeSource { get; set; }

        /// <summary>
        /// 当前播放的ID
        /// </summary>
        static CapDictionary<AudioChannel, List<ulong>> PlayingChanneles { get; set; }

        /// <summary>
        /// 音频激活状态
        /// </summary>
        static CapDictionary<AudioChannel, bool> ChannelActivatedRecord { get; set; }

        /// <summary>
        /// 已经播放的或者正在播放的声音。包含了已经被播放完的声音信息该数据用于临时查询和控制。
        /// </summary>
        static CapDictionary<ulong, PlayingSoundData> PlayingSoundDatas { get; set; } = new CapDictionary<ulong, PlayingSoundData>(1000);

        /// <summary>
        /// 物体身上正播放的声音。
        /// </summary>
        static CapDictionary<GameObject, CapList<ulong>> ObjToPlayingSound { get; set; } = new CapDictionary<GameObject, CapList<ulong>>(100);

        /// <summary>
        /// Unity's bool conversion treats a destroyed object as false, so the group is recreated on
        /// the next access after it is destroyed.
        /// </summary>
        static GameObject AudioGroup => _audioGroup ? _audioGroup : (_audioGroup = new GameObject("AudioGroup"));

        /// <summary>
        /// 改变监听器（在播放过程中变更，会有材质相关的异常）
        /// </summary>
        /// <param name="beAttachGameObject"></param>
        public static void ChangeAudioListener(GameObject beAttachGameObject)
        {
        }

        /// <summary>
        ///     加载资源包，播放音频
        /// </summary>
        /// <param name="resPath">音频播放路径</param>
        /// <param name="channel">音频播放通道</param>
        /// <param name="playEndCallback">音频播放结束后回调</param>
        /// <param name="loop">循环次数</param>
        public static ulong PlaySound(string resPath, AudioChannel channel, int loop = 1, Action playEndCallback = null)
        {
            // An inactive channel plays nothing and returns 0, the same value a failed load
            // returns.
            if (!ChannelActivatedRecord[channel]) return 0;

            // The id is a random value plus the current seconds and is not checked against
            // existing keys; PlayingSoundDatas.Add below requires that it is not already present.
            // Example: random 10 at 100 seconds gives id 110.
            var soundData = new PlayingSoundData
            {
                PlayId = ((uint) UnityEngine.Random.Range(0, uint.MaxValue) + (ulong) DateTimeExtensions.NowSeconds()) % ulong.MaxValue
            };//生成声音实例之后，很难知道物体是否已经销毁或者被清除 

            // soundData.playObject is still null here, so a newly created source goes under
            // AudioGroup instead of the owner branch of CreateInternalAudioSource.
            var source = AudioChannelFreeSource[channel].Count > 0
                ? AudioChannelFreeSource[channel].Pop()
                : CreateInternalAudioSource(channel, soundData.playObject);

            if (!PlayingChanneles[channel].Contains(soundData.PlayId))
                PlayingChanneles[channel].Add(soundData.PlayId);

            source.name = $"{resPath}_{source.name}";
            if (source.Play(resPath)) //播放资源
            {
                // Shared end path for the loop ticker and for Stop with runFinishCallback. It
                // cancels the ticker, queues the user callback through
                // ObjManagerBase.InvokeDelayed instead of calling it inline, then recycles the
                // source through Stop.
                void PlayEndCallback()//播放完毕
                {
                    TimerMgr.CancelTicker(soundData.TickerId);
                    if (playEndCallback != null)
                    {
                        ObjManagerBase.InvokeDelayed(Peldatia.Framework.DelayInvokeType.SoundEffect, playEndCallback, true);
                    }
                    Stop(soundData.PlayId);
                }

                soundData.ResPath = resPath;
                soundData.Channel = channel;
                soundData.Callback = PlayEndCallback;
                soundData.AudioSource = source;

                // Ticks come every clip.length seconds, and playback ends when the count reaches
                // loop; loop 3 ends on the third tick. With loop 0 or less no ticker starts, so
                // only Stop or StopChannel release the source.
                if (loop > 0)
                {
                    soundData.areadlyPlayCount = 0;
                    soundData.TickerId = TimerMgr.StartTimeTick(0f, null, _ =>
                    {
                        soundData.areadlyPlayCount += 1;
                        if (soundData.areadlyPlayCount < loop) return;
                        PlayEndCallback();
                    }, null, 0, soundData.AudioSource.clip.length).TickId;
                }

                // Ui sounds ignore listener pause and listener volume, so pausing or muting
                // through AudioListener leaves them audible.
                if (channel == AudioChannel.Ui)
                {
                    source.ignoreListenerPause = true;
                    source.ignoreListenerVolume = true;
                    source.loop = false;
                    source.playOnAwake = false;
                }

                PlayingSoundDatas.Add(soundData.PlayId, soundData);

                return soundData.PlayId;
            }
            return 0;
        }

        /// <summary>
        /// Loads the clip at resPath at once and plays it on the source; false when there is no
        /// such clip.
        /// </summary>
        static bool Play(this AudioSource source, string resPath)
        {
            // The result is cast with as, so an asset that is not an AudioClip also yields false.
            var clip = LoaderMgr.LoadSync(resPath, Peldatia.Base.LoadingSetting.Instance.GetLoadAudio, typeof(AudioClip)) as AudioClip;
            if (clip == null)
                return false;
            source.clip = clip;
            source.Play();
            return true;
        }

        /// <summary>
        /// GameObject.PlaySound接口
        /// </summary>
        /// <param name="self"></param>
        /// <param name="resPath"></param>
        /// <param name="channel"></param>
        /// <param name="loop"></param>
        /// <param name="playEndCallback"></param>
        public static ulong PlaySound(this GameObject self, string resPath, AudioChannel channel, int loop = 1, Action playEndCallback = null)
        {
            // Unity's bool conversion of self rejects both null and destroyed objects.
            if (!ChannelActivatedRecord[channel]||!self) return 0;

            var soundData = new PlayingSoundData
            {
                PlayId = ((uint) UnityEngine.Random.Range(0, uint.MaxValue) + (ulong) DateTimeExtensions.NowSeconds()) % ulong.MaxValue
            };//生成声音实例之后，很难知道物体是否已经销毁或者被清除 
            // Passing self sends a newly created source through the owner branch of
            // CreateInternalAudioSource.
            var source = AudioChannelFreeSource[channel].Count > 0
                ? AudioChannelFreeSource[channel].Pop()
                : CreateInternalAudioSource(channel, self);


            if (!PlayingChanneles[channel].Contains(soundData.PlayId))
                PlayingChanneles[channel].Add(soundData.PlayId);

            source.name = $"{resPath}_{source.name}";
            if (source.Play(resPath)) //播放资源
            {
                void PlayEndCallback()//播放完毕
                {
                    TimerMgr.CancelTicker(soundData.TickerId);
                    if (playEndCallback != null)
                    {
                        ObjManagerBase.InvokeDelayed(Peldatia.Framework.DelayInvokeType.SoundEffect, playEndCallback, true);
                    }
                    Stop(soundData.PlayId);
                }

                soundData.ResPath = resPath;
                soundData.Channel = channel;
                soundData.Callback = PlayEndCallback;
                soundData.playObject = self;
                soundData.AudioSource = source;


                if (loop > 0)
                {
                    soundData.areadlyPlayCount = 0;
                    soundData.TickerId = TimerMgr.StartTimeTick(0f, null, _ =>
                    {
                        soundData.areadlyPlayCount += 1;
                        if (soundData.areadlyPlayCount < loop) return;
                        PlayEndCallback();
                    }, null, 0, soundData.AudioSource.clip.length).TickId;
                }

                if (channel == AudioChannel.Ui)
                {
                    source.ignoreListenerPause = true;
                    source.ignoreListenerVolume = true;
                    source.loop = false;
                    source.playOnAwake = false;
                }

                PlayingSoundDatas.Add(soundData.PlayId, soundData);

                //绑定到物体上
                if (!ObjToPlayingSound.ContainsKey(soundData.playObject))
                    ObjToPlayingSound.Add(soundData.playObject, new CapList<ulong>());

                ObjToPlayingSound[soundData.playObject].Add(soundData.PlayId);

                return soundData.PlayId;
            }

            return 0;
        }

        /// <summary>
        /// 禁用一个对象上的声音
        /// </summary>
        /// <param name="monoAdaptor"></param>
        public static void DisableObjAttachSound(MonoAdaptor monoAdaptor)
        {
            // Matches by playObject, which Stop clears, so only playbacks not yet stopped are
            // found. Sounds started without an owner have a null playObject and never match. The
            // scan ends early at an entry whose id is ulong.MaxValue.
            if (monoAdaptor == null)
                return;
            foreach (var kv in PlayingSoundDatas)
            {
                if (kv.Value.PlayId == ulong.MaxValue)
                    break;
                //是玩家
                var gameObject = kv.Value.playObject;
                if (gameObject != monoAdaptor.gameObject)
                    continue;

                if (kv.Value.AudioSource != null)
                {
                    //没有自动结束，结束本声音
                    Stop(kv.Key);
                }
            }
        }

        /// <summary>
        /// 停止指定的声音
        /// </summary>
        /// <param name="playId">播放的唯一标识</param>
        /// <param name="runFinishCallback">是否执行播放完成的回调</param>
        public static void Stop(ulong playId, bool runFinishCallback = false)
        {
            // Keys are unique, so at most one key matches; ToList snapshots the keys before the
            // loop.
            var needRemove = PlayingSoundDatas.Keys.ToList().Where(x => x == playId);
            foreach (var key in needRemove)
            {
                // A record whose AudioSource is null has already been stopped, so repeated Stop
                // calls for that id do nothing.
                if (!PlayingSoundDatas.TryGetValue(key, out var soundData) || soundData.AudioSource == null)
                    continue;

                //处理资源信息
                if (runFinishCallback)
                {
                    soundData.Callback();
                    continue;
                }

                // The source must go onto the free list before Reset, because Reset nulls
                // AudioSource. The record stays in PlayingSoundDatas with ResPath, Channel and
                // Callback kept.
                TimerMgr.CancelTicker(soundData.TickerId);
                soundData.AudioSource.Stop();
                soundData.playObject = null;

                AudioChannelFreeSource[soundData.Channel].Add(soundData.AudioSource);
                soundData.Reset();

                if (PlayingChanneles.TryGetValue(soundData.Channel, out var value))
                    value.Remove(key);
            }
        }

        /// <summary>
        /// 停止某个频道上所有的声音
        /// </summary>
        /// <param name="channel"></param>
        public static void StopChannel(AudioChannel channel, bool runFinishCallback = false)
        {
            if (!PlayingChanneles.TryGetValue(channel, out var list))
                return;

            //迭代过程中会清除。所以每次取0
            for (var i = 0; i < list.Count;)
            {
                var playId = list[0];
                Stop(playId, runFinishCallback);
                list.Remove(playId);
            }
        }

        /// <summary>
        /// 指定的音频是否还在播放
        /// </summary>
        /// <param name="playId">音频播放的唯一标识符</param>
        /// <returns></returns>
        public static bool SoundIsPlaying(ulong playId)
        {
            // A stopped id stays as a key with a null AudioSource, so both checks are needed.
            return PlayingSoundDatas.ContainsKey(playId) && PlayingSoundDatas[playId].AudioSource != null;
        }

        /// <summary>
        /// 声音的激活状态。
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="isActivate"></param>
        public static void SetChannelActivate(AudioChannel channel, bool isActivate)
        {
            // Only gates later PlaySound calls; sounds already playing on the channel keep
            // playing.
            ChannelActivatedRecord[channel] = isActivate;
        }

        /// <summary>
        /// 查询指定声道是否激活
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public static bool ChannelIsActivated(AudioChannel channel)
        {
            return ChannelActivatedRecord[channel];
        }

        /// <summary>
        /// 生成源AudioSource
        /// </summary>
        /// <returns></returns>
        private static AudioSource CreateInternalAudioSource(AudioChannel channel, GameObject player = null)
        {
            GameObject gameObject;
            // With an owner, a holder named after it is placed under the channel root at zero
            // offset; it is not parented to the owner.
            if (player != null)
            {
                gameObject = new GameObject($"Audio{player.name}")
                {
                    transform =
                    {
                        parent = AudioChannelRoot[channel],
                        localPosition = Vector3.zero
                    }
                };

                //AudioSource

                AudioSource playSource = new GameObject().AddComponent<AudioSource>();
                // This 3D source is added to the channel's sources but is not the one returned;
                // the plain source created after the branch is.
                playSource.transform.parent = gameObject.transform;
                playSource.transform.localPosition = Vector3.zero;
                playSource.spatialBlend = 1; //设置声音是2D还是3D 0是2D 1是3D
                playSource.dopplerLevel = 0; //设置多普勒效应
                playSource.minDistance = 1; //设置最小距离 
                playSource.maxDistance = 20; //设置最大距离
                playSource.rolloffMode = AudioRolloffMode.Logarithmic; //设置音量距离衰减
                AudioChannelSources[channel].Add(playSource);

                //AudioListener
                _audioListener = GameObject.Find("AudioListener").GetComponent<AudioListener>();
                _audioListener.enabled = false;//暂时关闭掉主相机的监听器，  
                // GameObject.Find above must locate an object named AudioListener that has the
                // component, or that line throws. Its listener is disabled, and a new listener is
                // created under the holder.
                _defaultAudioListener = new GameObject("AudioListener").AddComponent<AudioListener>();
                AudioListener audioListener = _defaultAudioListener;
                var defaultAudioListenerTransform = audioListener.transform;
                defaultAudioListenerTransform.parent = gameObject.transform;
                defaultAudioListenerTransform.localPosition = Vector3.zero;
            }
            else
            {
                // Without an owner, the source sits under AudioGroup, not under the channel root.
                gameObject = AudioGroup;
            }

            //音源组
            var source = new GameObject().AddComponent<AudioSource>();
            source.transform.parent = gameObject.transform;
            source.transform.localPosition = Vector3.zero;
            // Every created source is recorded in AudioChannelSources; a source joins the free
            // list only in Stop.
            AudioChannelSources[channel].Add(source);

            return source;
        }

        /// <summary>
        /// 音效管理器初始化  onced
        /// </summary>
        public static void Init()
        {
            // Calling Init again replaces each of these dictionaries and creates a fresh set of
            // channel objects; PlayingSoundDatas and ObjToPlayingSound are not reset here.
            AudioChannelRoot = new CapDictionary<AudioChannel, Transform>(20);
            AudioChannelSources = new CapDictionary<AudioChannel, List<AudioSource>>(20);
            AudioChannelFreeSource = new CapDictionary<AudioChannel, List<AudioSource>>(20);
            PlayingChanneles = new CapDictionary<AudioChannel, List<ulong>>(20);
            ChannelActivatedRecord = new CapDictionary<AudioChannel, bool>(20);

            foreach (AudioChannel channel in System.Enum.GetValues(typeof(AudioChannel)))
            {
                GameObject audioParent = new GameObject($"Audio{channel}");
                audioParent.transform.parent = AudioGroup.transform;
                AudioChannelRoot.Add(channel, audioParent.transform);

                AudioChannelSources.Add(channel, new List<AudioSource>());
                AudioChannelFreeSource.Add(channel, new List<AudioSource>());

                PlayingChanneles.Add(channel, new List<ulong>());

                // Every channel starts active.
                ChannelActivatedRecord.Add(channel, true);
            }
        }

        /// <summary>
        /// 播放声音的数据
        /// </summary>
        private class PlayingSoundData
        {
            /// <summary>
            /// 播放的ID
            /// </summary>
            public ulong PlayId;

            /// <summary>
            /// 跟随的对象
            /// </summary>
            public GameObject playObject;

            /// <summary>
            /// 当前已经播放的次数
            /// </summary>
            public uint areadlyPlayCount;

            /// <summary>
            /// 音源
            /// </summary>
            public AudioSource AudioSource;
        
            /// <summary>
            /// 时钟ID
            /// </summary>
            public long TickerId;

            /// <summary>
            /// 音频路径
            /// </summary>
            public string ResPath;

            /// <summary>
            /// 声道
            /// </summary>
            public AudioChannel Channel;

            /// <summary>
            /// 音频播放结束的回调
            /// </summary>
            public Action Callback;

            /// <summary>
            /// 重置
            /// </summary>
            public void Reset()
            {
                // Only the playback links are cleared. PlayId, ResPath, Channel and Callback
                // remain, so the record can still be looked up by id after it ends.
                playObject = null;
                TickerId = 0;
                AudioSource = null;
            }
        }
    }
}
