using UnityEngine;

namespace Peldatia.Framework
{
    public class SceneRoot : MonoBehaviour
    {
    }
}
