using System;
using System.Collections;
using System.Collections.Concurrent;
using Peldatia.FirmWare;

namespace Peldatia.Framework
{
    /// <summary>
    /// Calls queued from a worker thread, run in order on the main thread, each frame's worth
    /// through an EngineCoroutine.
    /// </summary>
    public static class ThreadList
    {
        static readonly ConcurrentQueue<Action> _actions = new ConcurrentQueue<Action>();

        static ThreadList()
        {
            EngineCoroutine.StartCo(Run());
        }

        public static void Queue(Action action)
        {
            _actions.Enqueue(action);
        }

        static IEnumerator Run()
        {
            while (true)
            {
                while (_actions.TryDequeue(out var action))
                    action();
                yield return null;
            }
        }
    }
}
