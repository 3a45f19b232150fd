/*
 * Empty MonoBehaviour that the GM panel's Star button attaches to a new GameObject.
 */
using Peldatia.FirmWare;
using UnityEngine;

namespace Peldatia.Game
{
    public class GMGizmos : MonoBehaviour
    {
    }
}
