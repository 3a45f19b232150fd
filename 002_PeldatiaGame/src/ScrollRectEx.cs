using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Scroll list driven by callbacks. For each index it clones the template child of
    /// Viewport/Content named by the name callback, lays the items one after another from the
    /// top-left (left to right when horizontal, else top to bottom) with the item size and
    /// padding, and lets the update callback fill them. Items stay bound to their index and are
    /// reused; items no longer needed go back to their template's pool.
    /// </summary>
    public class ScrollRectEx : MonoBehaviour, IEndDragHandler
    {
        public bool horizontal;
        public RectTransform content;

        private Func<int> _itemCountFunc;
        private Func<int, string> _itemNameFunc;
        private Func<int, Vector2> _itemSizeFunc;
        private Vector2 _itemPadding;
        private Action<int, RectTransform> _updateFunc;
        private Action _endDragFunc;
        private Action<int> _snapMoveDoneFunc;

        private readonly List<ScrollItem> _items = new List<ScrollItem>();
        private readonly Dictionary<string, GameObject> _templates = new Dictionary<string, GameObject>();
        private readonly Dictionary<string, ScrollItemPool<RectTransform>> _pools = new Dictionary<string, ScrollItemPool<RectTransform>>();

        // A ScrollTo with a speed moves the content towards _moveTarget over frames.
        private bool _moving;
        private Vector2 _moveTarget;
        private float _moveSpeed;
        private int _snapIndex = -1;

        private RectTransform Content
        {
            get
            {
                if (content == null)
                    content = transform.Find("Viewport/Content").GetComponent<RectTransform>();
                return content;
            }
        }

        public void SetItemCountFunc(Func<int> func) => _itemCountFunc = func;
        public void SetItemNameFunc(Func<int, string> func) => _itemNameFunc = func;
        /// <summary>Without a size function an item takes its template's size.</summary>
        public void SetItemSizeFunc(Func<int, Vector2> func) => _itemSizeFunc = func;
        public void SetItemPadding(Vector2 padding) => _itemPadding = padding;
        public void SetUpdateFunc(Action<int, RectTransform> func) => _updateFunc = func;
        public void SetEndDragFunc(Action func) => _endDragFunc = func;
        /// <summary>With this set, the list snaps to the nearest item after a drag, then reports it.</summary>
        public void SetSnapMoveDoneFunc(Action<int> func) => _snapMoveDoneFunc = func;

        /// <summary>
        /// Matches the items to the current count and names, lays them out and, with refreshItems,
        /// runs the update function on each. recalculate measures every item's size again; without
        /// it only new items are measured. The scroll position is kept either way.
        /// </summary>
        public void UpdateData(bool recalculate = true, bool refreshItems = true, Action callback = null)
        {
            int count = _itemCountFunc == null ? 0 : _itemCountFunc();
            for (int i = _items.Count - 1; i >= count; i--)
            {
                Recycle(_items[i]);
                _items.RemoveAt(i);
            }
            for (int i = 0; i < count; i++)
            {
                if (i == _items.Count)
                    _items.Add(new ScrollItem());
                var scrollItem = _items[i];
                var name = _itemNameFunc(i);
                if (scrollItem.item != null && scrollItem.name != name)
                    Recycle(scrollItem);
                if (scrollItem.item == null)
                    Build(scrollItem, name);
                scrollItem.rectDirty |= recalculate;
            }
            Layout();
            if (refreshItems)
            {
                for (int i = 0; i < _items.Count; i++)
                    UpdateItem(i);
            }
            callback?.Invoke();
        }

        public void UpdateItem(int index)
        {
            if (index >= 0 && index < _items.Count && _items[index].item != null)
                _updateFunc?.Invoke(index, _items[index].item);
        }

        public RectTransform GetScrollItem(int index, bool onlyVisible)
        {
            if (index < 0 || index >= _items.Count)
                return null;
            var item = _items[index].item;
            return item != null && (!onlyVisible || item.gameObject.activeInHierarchy) ? item : null;
        }

        public T[] GetScrollItemsComp<T>() where T : Component
        {
            var result = new List<T>(_items.Count);
            foreach (var scrollItem in _items)
            {
                if (scrollItem.item != null)
                    result.Add(scrollItem.item.GetComponent<T>());
            }
            return result.ToArray();
        }

        /// <summary>The template child of Content with this name, or null.</summary>
        public GameObject GetItemTemplate(string name)
        {
            if (!_templates.TryGetValue(name, out var template))
            {
                var node = Content.Find(name);
                template = node == null ? null : node.gameObject;
                if (template != null)
                    _templates.Add(name, template);
            }
            return template;
        }

        /// <summary>The item nearest to the start of the view.</summary>
        public int ViewIndex
        {
            get
            {
                float offset = horizontal ? -Content.anchoredPosition.x : Content.anchoredPosition.y;
                int index = 0;
                for (int i = 1; i < _items.Count; i++)
                {
                    if (Mathf.Abs(ItemStart(_items[i]) - offset) < Mathf.Abs(ItemStart(_items[index]) - offset))
                        index = i;
                }
                return index;
            }
        }

        public void ScrollToPos(Vector2 pos)
        {
            StopMovement();
            Content.anchoredPosition = pos;
        }

        /// <summary>
        /// Brings the item at index to the start of the view: at once, or with a speed above 0
        /// over frames, closing that share of the distance per second.
        /// </summary>
        public void ScrollTo(int index, float speed = 0f)
        {
            var target = Vector2.zero;
            if (_items.Count > 0)
            {
                float start = ItemStart(_items[Mathf.Clamp(index, 0, _items.Count - 1)]);
                target = horizontal ? new Vector2(-start, Content.anchoredPosition.y) : new Vector2(Content.anchoredPosition.x, start);
            }
            if (speed > 0f)
            {
                _moving = true;
                _moveTarget = target;
                _moveSpeed = speed;
            }
            else
            {
                ScrollToPos(target);
            }
        }

        public void SetSnapIndex(int index) => ScrollTo(index);

        public void StopMovement()
        {
            _moving = false;
            _snapIndex = -1;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _endDragFunc?.Invoke();
            if (_snapMoveDoneFunc != null)
            {
                int index = ViewIndex;
                ScrollTo(index, 10f);
                _snapIndex = index;
            }
        }

        private void Update()
        {
            if (!_moving)
                return;
            var pos = Vector2.Lerp(Content.anchoredPosition, _moveTarget, Mathf.Min(1f, _moveSpeed * Time.unscaledDeltaTime));
            if ((pos - _moveTarget).sqrMagnitude < 1f)
            {
                pos = _moveTarget;
                _moving = false;
            }
            Content.anchoredPosition = pos;
            if (!_moving && _snapIndex >= 0)
            {
                int index = _snapIndex;
                _snapIndex = -1;
                _snapMoveDoneFunc?.Invoke(index);
            }
        }

        private float ItemStart(ScrollItem scrollItem) => horizontal ? scrollItem.rect.x : -scrollItem.rect.y;

        private void Build(ScrollItem scrollItem, string name)
        {
            var template = GetItemTemplate(name);
            if (!_pools.TryGetValue(name, out var pool))
            {
                pool = new ScrollItemPool<RectTransform>(5, x => x.gameObject.SetActive(false));
                _pools.Add(name, pool);
            }
            var item = pool.Get();
            if (item == null)
            {
                // Templates stay hidden; only their clones are shown.
                template.SetActive(false);
                item = Instantiate(template, Content).GetComponent<RectTransform>();
                item.anchorMin = item.anchorMax = item.pivot = new Vector2(0f, 1f);
            }
            item.gameObject.SetActive(true);
            scrollItem.name = name;
            scrollItem.poolRef = pool;
            scrollItem.item = item;
            scrollItem.rectDirty = true;
        }

        private void Recycle(ScrollItem scrollItem)
        {
            if (scrollItem.item == null)
                return;
            scrollItem.poolRef.Recycle(scrollItem.item);
            scrollItem.item = null;
        }

        /// <summary>
        /// Places the items from the top-left of Content one after another with the padding
        /// between them, and sizes Content along the scroll axis to hold them all.
        /// </summary>
        private void Layout()
        {
            float offset = 0f;
            for (int i = 0; i < _items.Count; i++)
            {
                var scrollItem = _items[i];
                var size = scrollItem.rect.size;
                if (scrollItem.rectDirty)
                {
                    size = _itemSizeFunc != null ? _itemSizeFunc(i) : GetItemTemplate(scrollItem.name).GetComponent<RectTransform>().rect.size;
                    scrollItem.rectDirty = false;
                }
                var pos = horizontal ? new Vector2(offset, 0f) : new Vector2(0f, -offset);
                scrollItem.rect = new Rect(pos, size);
                scrollItem.item.anchoredPosition = pos;
                offset += (horizontal ? size.x + _itemPadding.x : size.y + _itemPadding.y);
            }
            if (_items.Count > 0)
                offset -= horizontal ? _itemPadding.x : _itemPadding.y;
            var contentSize = Content.sizeDelta;
            Content.sizeDelta = horizontal ? new Vector2(offset, contentSize.y) : new Vector2(contentSize.x, offset);
        }
    }
}
