/*
 * Tip-layer view with FOREVER cache priority. It gives TipsController the Content parent, an
 * EventAdaptor for SDK calls and the prefab paths of both tip kinds, and frees both pools when it
 * is destroyed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Peldatia.FirmWare;
using Peldatia.Framework;
using System;
using TMPro;

namespace Peldatia.Game
{
    public class UITipsView : View
    {

        public override eCachePriority CachePriority { get; } = eCachePriority.FOREVER;
        public override eVIEW_ID ViewId => eVIEW_ID.TIPS_VIEW;
        public override eUILayerType LayerType => eUILayerType.Tip;

        public Transform Content{ get; set; }
        public EventAdaptor ViewAdaptor { get; set; }
        public override void OnInited()
        {
            base.OnInited();

            Content = ViewRoot.transform.Find("Content");
            // Uses the EventAdaptor already on the root, or adds one.
            ViewAdaptor = ViewRoot.GetOrAddComponent<EventAdaptor>();
            OnDestoryEvent += UITipsView_OnDestoryEvent;
        }

        /// <summary>
        /// Calls the finish callback at once, so the show completes with no delay.
        /// </summary>
        protected override void OnBeginShow(Action onShowFinish)
        {
            onShowFinish?.Invoke();
        }

        private void UITipsView_OnDestoryEvent()
        {
            GameObjectPool.Free(ItemPath);
            GameObjectPool.Free(ItemEarnPath);
        }

        public string ItemPath = "UI/Unit/Tip/tip_item.prefab";

        public string ItemEarnPath = "UI/Unit/Tip/tip_earn.prefab";
    }
}
