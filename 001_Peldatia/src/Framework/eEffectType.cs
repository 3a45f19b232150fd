using UnityEngine;

namespace Peldatia.Framework
{
    /// <summary>
    /// The explicit numbers keep serialized values valid if the members are reordered.
    /// </summary>
    public enum eEffectType
    {
        UI = 0,
        SCENE = 1,
        /// <summary>
        /// What an Effect holds: particle systems, animators, both, or neither.
        /// </summary>
        Effect_Particle = 2,
        Effect_Dynamic = 3,
        Effect_Miexed = 4,
        Effect_Unknown = 5
    }
}
