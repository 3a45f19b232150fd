/*
 * Holds the arguments of one effect load request so they can be kept and used later: the asset
 * path, layer, loader priority, the cache, free, stop and filter flags, and the callback that
 * receives the Effect.
 */
using System;
using Peldatia.FirmWare;

namespace Peldatia.Framework
{
    internal class LoadEffectCache
    {
        internal string assetPath;
        internal int layer;
        internal LoaderMgr.Priority priority;
        internal bool cache;
        internal bool autoFree;
        internal bool autoStop;
        internal bool doFilter;
        internal Action<Effect> onFinishCallback;

        internal LoadEffectCache(string assetPath, int layer, LoaderMgr.Priority priority, bool cache, bool autoFree, bool doFilter, bool autoStop, Action<Effect> onFinishCallback)
        {
            this.assetPath = assetPath;
            this.layer = layer;
            this.priority = priority;
            this.cache = cache;
            this.autoFree = autoFree;
            this.doFilter = doFilter;
            this.autoStop = autoStop;
            this.onFinishCallback = onFinishCallback;
        }

        /// <summary>
        /// Resets every field to its default, which drops the references to the old request's path
        /// and callback once the request is done.
        /// </summary>
        internal void Free()
        {
            assetPath = null;
            layer = 0;
            priority = default(LoaderMgr.Priority);
            cache = false;
            autoFree = false;
            autoStop = false;
            doFilter = false;
            onFinishCallback = null;
        }
    }
}
