using System;
using UnityEngine;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// Drives TimerMgr: calls FixedUpdateMethod every physics step and forwards pause changes.
    /// </summary>
    public class TimerMonoBehaviour : MonoBehaviour
    {
        public Action FixedUpdateMethod { get; set; }

        public Action<bool> OnApplicationPauseMethod { get; set; }

        private void FixedUpdate()
        {
            FixedUpdateMethod?.Invoke();
        }

        private void OnApplicationPause(bool pause)
        {
            OnApplicationPauseMethod?.Invoke(pause);
        }
    }
}
