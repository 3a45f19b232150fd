// Stands in for Unity's Playables and Timeline (UnityEngine.Playables, UnityEngine.Timeline): a
// PlayableDirector plays its timeline asset for the asset's duration on game time, sends each
// signal it passes to the INotificationReceiver components of its GameObject, and stops at the
// end (raising played and stopped). A director with no asset gets a blank, empty timeline.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public struct Playable { }

    public interface INotification { }

    public interface INotificationReceiver
    {
        void OnNotify(Playable origin, INotification notification, object context);
    }

    public struct PlayableBinding
    {
        public string streamName;
        public Object sourceObject;
        public Type outputTargetType;
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public virtual double duration => 0;
        public virtual IEnumerable<PlayableBinding> outputs => Enumerable.Empty<PlayableBinding>();
    }

    public class PlayableDirector : MonoBehaviour
    {
        PlayableAsset m_Asset;
        readonly Dictionary<Object, Object> m_Bindings = new Dictionary<Object, Object>();
        bool m_Live;   // between Play and Stop

        public event Action<PlayableDirector> played, stopped;
        public PlayState state { get; private set; }
        public double time { get; set; }
        public double duration => playableAsset.duration;

        public PlayableAsset playableAsset
        {
            get
            {
                if (m_Asset == null) { m_Asset = ScriptableObject.CreateInstance<TimelineAsset>(); m_Asset.name = name; }
                return m_Asset;
            }
            set => m_Asset = value;
        }

        public void SetGenericBinding(Object key, Object value) => m_Bindings[key] = value;

        public void Play()
        {
            if (state == PlayState.Playing) return;
            if (time >= duration) time = 0;
            m_Live = true;
            state = PlayState.Playing;
            played?.Invoke(this);
        }

        public void Pause() { if (m_Live) state = PlayState.Paused; }
        public void Resume() { if (m_Live) state = PlayState.Playing; }

        public void Stop()
        {
            bool wasLive = m_Live;
            m_Live = false;
            state = PlayState.Paused;
            time = 0;
            if (wasLive) stopped?.Invoke(this);
        }

        void Update()
        {
            if (state != PlayState.Playing) return;
            double from = time, to = time + Time.deltaTime, end = duration;
            bool atEnd = to >= end;
            if (atEnd) to = end;
            if (playableAsset is TimelineAsset timeline)
                foreach (var marker in timeline.markers.OrderBy(m => m.time).ToArray())
                {
                    if (!(marker is INotification n) || marker.time < from || marker.time > to || marker.time == to && !atEnd) continue;
                    time = marker.time;
                    foreach (var receiver in GetComponents<Component>().OfType<INotificationReceiver>().ToArray())
                        receiver.OnNotify(new Playable(), n, null);
                    if (state != PlayState.Playing) return;
                }
            time = to;
            if (atEnd) Stop();
        }
    }
}

namespace UnityEngine.Timeline
{
    using UnityEngine.Playables;

    /// <summary>A point on a timeline.</summary>
    public abstract class Marker : ScriptableObject
    {
        public double time { get; set; }
    }

    /// <summary>A marker that is sent to the director's notification receivers when played past.</summary>
    public class SignalEmitter : Marker, INotification { }

    /// <summary>A timeline: its markers, its track outputs, and a fixed length (else its last marker).</summary>
    public class TimelineAsset : PlayableAsset
    {
        public List<Marker> markers = new List<Marker>();
        public List<PlayableBinding> trackOutputs = new List<PlayableBinding>();
        public double fixedDuration;

        public override double duration => Math.Max(fixedDuration, markers.Count == 0 ? 0 : markers.Max(m => m.time));
        public override IEnumerable<PlayableBinding> outputs => trackOutputs;
    }
}
