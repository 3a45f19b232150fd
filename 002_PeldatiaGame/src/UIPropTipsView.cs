/*
 * Plays floating reward pop-ups: each shows an icon and an amount at a world position, rises 70
 * units over one second and then hides. Items are cloned from the template node
 * Content/Items/Item, kept in a list and reused once inactive. An optional mask is shown while an
 * item rises.
 */
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Framework;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.Game
{
    public class UIPropTipsView : View
    {
        public GameObject mMask;

        public override eCachePriority CachePriority { get; } = eCachePriority.FOREVER;
        public override eVIEW_ID ViewId => eVIEW_ID.UI_PROPTIPS_VIEW;

        public override eUILayerType LayerType => eUILayerType.Tip;

        public Transform Items { get; set; }//父节点
        public Transform Item { get; set; }

        public override void OnInited()
        {
            base.OnInited();
            mMask = ViewRoot.FindByPath("Mask");
            Items = ViewRoot.transform.Find("Content/Items");
            Item = ViewRoot.transform.Find("Content/Items/Item");
        }

        /// <summary>
        /// Clones created so far; an inactive entry is free for reuse.
        /// </summary>
        private List<UIPropTipsViewItem> list = new List<UIPropTipsViewItem>();

        /// <summary>
        /// Reuses the first inactive item, and makes a new clone under Items only when every item
        /// is active. SetData runs before SetAnim because the tween starts from the position
        /// SetData sets.
        /// </summary>
        public void Play(Vector3 target, uint Icon, string Num, bool mask = false, Action complete = null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (!list[i].Item.GetActivate())
                {
                    list[i].Item.SetActivate(true);
                    list[i].SetData(target, Icon, Num);
                    SetAnim(list[i], mask, complete);
                    return;
                }
            }

            UIPropTipsViewItem Item = new UIPropTipsViewItem(UnityEngine.Object.Instantiate(this.Item, Items).gameObject);
			Item.SetData(target, Icon, Num);
            list.Add(Item);
            SetAnim(Item, mask, complete);
        }
        /// <summary>
        /// Turns the mask on if requested. The tween targets the current local y plus 70, for
        /// example 120 to 190, over 1 second. When it finishes, the mask is turned off no matter
        /// which call turned it on, the item is deactivated so Play can reuse it, and complete
        /// runs.
        /// </summary>
        public void SetAnim(UIPropTipsViewItem go, bool mask = false, Action complete = null)
        {
            if (mask)
            {
                if (!mMask.GetActivate())
                {
                    mMask.SetActivate(true);
                }
            }
            go.Item.transform.DOLocalMoveY(go.Item.transform.localPosition.y + 70, 1).OnComplete(() =>
            {
                if (mMask.GetActivate())
                {
                    mMask.SetActivate(false);
                }
                go.Item.SetActivate(false);
                complete?.Invoke();
            });
        }

        public class UIPropTipsViewItem
        {
            public GameObject Item;
            public Image Icon;
            public Text Num;
            /// <summary>
            /// Finds the Icon image and the Text label under the clone and activates the clone.
            /// </summary>
            public UIPropTipsViewItem(GameObject _Item)
            {
                Item = _Item;
                Icon = Item.FindByType<Image>("Icon");
                Num = Item.FindByType<Text>("Text");
                Item.SetActivate(true);
            }
            /// <summary>
            /// Places the item at a world position, sets its icon from a resource id and sets its
            /// amount text.
            /// </summary>
            public void SetData(Vector3 target ,uint icon,string num)
            {
                Item.transform.position = target;
                GameKits.SetResIcon(icon, Icon);
                Num.text=num;
			}
        }
    }
}
