/*
 * Component exposing an inspector trigger type and an OnTriggerEnter2D callback.
 */
using UnityEngine;

namespace Peldatia.Game
{
    public class LightTrigger : MonoBehaviour
    {
        [Header("触发类型 门外=1 门内=2")]
        public int triggerType;
        private void OnTriggerEnter2D(Collider2D collision)
        {
        }
    }
}
