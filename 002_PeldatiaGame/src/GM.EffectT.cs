/*
 * Creates an effect from its table id: the id is resolved to a resource path through the
 * tEffectRes table, and the remaining options are passed unchanged to EffectManager.CreateEffect.
 */
using Peldatia.Framework;
using Peldatia.FirmWare;

namespace Peldatia.Game
{
    /// <summary>
    /// 特效相关
    /// </summary>
    public static class EffectT
    {
        public static void CreateEffect(uint effectId, int layer, LoaderMgr.Priority priority, bool cache, bool autoFree, bool doFilter, bool autoStop,
            System.Action<Effect> onFinishCallback)
        {
            // FindItemByID looks up the row whose id matches effectId, and only its path is used
            // here.
            var path = Table<Peldatia.Game.Tables.tEffectRes>.FindItemByID(effectId).path;
            EffectManager.CreateEffect(path, layer, priority, cache, autoFree, doFilter, autoStop, onFinishCallback); 
        }
    }
}
