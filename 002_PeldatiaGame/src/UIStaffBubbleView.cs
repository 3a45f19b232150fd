/*
 * A scene-layer view with GAME cache priority. After init, it keeps the "Content" transform as its
 * root.
 */
using System;
using Peldatia.Game;
using Peldatia.FirmWare;
using UnityEngine;
using Peldatia.Game.Tables;
using Peldatia.Framework;

namespace Peldatia.Game
{
    public class UIStaffBubbleView : View
    {
        public Transform root;

        public override eCachePriority CachePriority
        {
            get { return eCachePriority.GAME; }
        }

        public override eVIEW_ID ViewId
        {
            get { return eVIEW_ID.STAFFBUBBLE_VIEW; }
        }

        public override eUILayerType LayerType
        {
            get { return eUILayerType.Scene; }
        }

        public override void OnInited()
        {
            base.OnInited();

            root = ViewRoot.FindByType<Transform>("Content");
        }

        protected override void OnBeginShow(Action onShowFinish)
        {
            // The show finishes at once: the callback, when given, runs without any transition.
            if (onShowFinish != null) onShowFinish();
        }
    }
}
