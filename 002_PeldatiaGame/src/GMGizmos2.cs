/*
 * Empty MonoBehaviour that the GM panel's Piggy button attaches to a new GameObject.
 */
using Pathfinding;
using UnityEngine;

namespace Peldatia.Game
{
    public class GMGizmos2 : MonoBehaviour
    {
    }
}
