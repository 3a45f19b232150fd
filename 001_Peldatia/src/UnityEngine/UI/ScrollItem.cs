/*
 * Holds one scroll entry: its RectTransform, its owning pool, a cached rect and a dirty flag.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    public class ScrollItem
    {
        public string name;
        public ScrollItemPool<RectTransform> poolRef;
        public RectTransform item;
        public Rect rect;
        public bool rectDirty;
    }
}
