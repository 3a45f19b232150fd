/*
 * Lists the three AB test channels: Release, Atest and Random.
 */
using UnityEngine;

namespace Peldatia.Base
{
    public enum ABTestChannel
    {
        Release,
        Atest,
        Random
    }
}
