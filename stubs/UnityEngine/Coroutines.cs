// Stands in for Unity's coroutine types: YieldInstruction, Coroutine, CustomYieldInstruction, WaitForSeconds,
// WaitForEndOfFrame, WaitUntil, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    /// <summary>A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Root;
        internal string MethodName;
        internal bool Done;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Wait;
        long m_WaitFrame;
        float m_WaitUntil;
        bool m_EndOfFrame;

        Coroutine() { }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("Coroutine couldn't be started: routine is null"); return null; }
            if (!owner || !owner.gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner is null ? "null" : owner.name) + "' is inactive!");
                return null;
            }
            var c = new Coroutine { Owner = owner, Root = routine, MethodName = methodName };
            c.m_Stack.Push(routine);
            owner.m_Coroutines.Add(c);
            EngineLoop.s_Coroutines.Add(c);
            c.Advance();
            return c;
        }

        internal void Stop()
        {
            if (Done) return;
            Done = true;
            m_Stack.Clear();
            Owner.m_Coroutines.Remove(this);
        }

        void Advance()
        {
            while (!Done)
            {
                if (m_Stack.Count == 0) { Stop(); return; }
                var top = m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, Owner); Stop(); return; }
                if (Done) return;
                if (!moved) { m_Stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { m_Stack.Push(nested); continue; }
                SetWait(y);
                return;
            }
        }

        void SetWait(object y)
        {
            m_Wait = y; m_EndOfFrame = false; m_WaitFrame = EngineLoop.FrameCount + 1;
            switch (y)
            {
                case WaitForEndOfFrame _: m_EndOfFrame = true; break;
                case WaitForSeconds w: m_WaitUntil = Time.time + w.m_Seconds; break;
                case Coroutine _: case AsyncOperation _: m_WaitFrame = 0; break;
            }
        }

        internal bool Ready(bool endOfFrame)
        {
            if (Done) return false;
            if (m_EndOfFrame) return endOfFrame;
            if (endOfFrame || EngineLoop.FrameCount < m_WaitFrame) return false;
            switch (m_Wait)
            {
                case WaitForSeconds _: return Time.time >= m_WaitUntil;
                case Coroutine c: return c.Done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal void Resume()
        {
            if (!Owner || !Owner.gameObject.IsLive) { Stop(); return; }
            m_Wait = null; m_EndOfFrame = false;
            Advance();
        }
    }

    /// <summary>An asynchronous operation. Stand-in: the work is done at once and the operation reports done
    /// from the next frame on (Finish/FinishNextFrame, internal to the stand-ins).</summary>
    public class AsyncOperation : YieldInstruction
    {
        bool m_Done;
        /// <summary>
        /// Unity exposes this value through a public progress property. This stub stores it but
        /// offers no getter for it.
        /// </summary>
        float m_Progress;
        Action<AsyncOperation> m_Completed;
        internal Action m_OnFinish;
        public AsyncOperation() { }
        public bool isDone => m_Done;
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (m_Done) value?.Invoke(this); else m_Completed += value; }
            remove { m_Completed -= value; }
        }
        internal void SetProgress(float p) { m_Progress = p; }
        /// <summary>Marks the operation done now and calls `completed`.</summary>
        internal void Finish()
        {
            if (m_Done) return;
            var f = m_OnFinish; m_OnFinish = null;
            f?.Invoke();
            m_Done = true;
            var c = m_Completed; m_Completed = null;
            c?.Invoke(this);
        }
        /// <summary>Finishes the operation at the start of the next frame (once allowSceneActivation is true).</summary>
        internal void FinishNextFrame(Action onFinish = null)
        {
            if (onFinish != null) m_OnFinish += onFinish;
            m_Progress = 0.9f;
            EngineLoop.s_PendingOps.Add((this, EngineLoop.FrameCount + 1));
        }
    }
}
