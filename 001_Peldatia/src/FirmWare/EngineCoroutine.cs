using System.Collections;
using UnityEngine;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// Runs coroutines for code that is not a MonoBehaviour, on one object under SingletonRoot.
    /// </summary>
    public class EngineCoroutine : SingletonBehaviour<EngineCoroutine>
    {
        public static Coroutine StartCo(IEnumerator routine)
        {
            return Instance.StartCoroutine(routine);
        }

        public static void StopCo(Coroutine routine)
        {
            Instance.StopCoroutine(routine);
        }
    }
}
