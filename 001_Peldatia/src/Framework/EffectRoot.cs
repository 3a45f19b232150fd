/*
 * A singleton MonoBehaviour whose Update drives EffectManager's load queue each frame, and which
 * hosts the coroutines of EffectManager's clearing and of Entry's warm-up; Init only sets a flag.
 */
using Peldatia.FirmWare;
using UnityEngine;

namespace Peldatia.Framework;

internal class EffectRoot : SingletonBehaviour<EffectRoot>
{
    internal bool inited;
    internal void Init()
    {
        if (inited == true)
            return;
        inited = true;
    }

    public void Update()
    {
        EffectManager.Update();
    }
}
