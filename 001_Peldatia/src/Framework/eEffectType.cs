using UnityEngine;

namespace Peldatia.Framework
{
    /// <summary>
    /// The explicit numbers keep serialized values valid if the members are reordered.
    /// </summary>
    public enum eEffectType
    {
        UI = 0,
        SCENE = 1
    }
}
