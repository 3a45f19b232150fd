/*
 * Declares the fly-icon view's GAME cache priority, FLYICON_VIEW id and Tip layer; its OnInited is
 * defined in the other half of this partial class.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Peldatia.Game
{
    public partial class UIFlyIconView : View
    {
        #region View重载方法
        public override eCachePriority CachePriority { get => eCachePriority.GAME; }
        public override eVIEW_ID ViewId { get => eVIEW_ID.FLYICON_VIEW; }
        public override eUILayerType LayerType { get => eUILayerType.Tip; }
        public override string[] UGUIAtalsNames => new string[] {
        };
        #endregion
        
        #region 自动生成
        /// <summary>
        /// Both bodies are empty, so these overrides never invoke onShowFinish or onHideFinish.
        /// </summary>
        protected override void OnBeginShow(System.Action onShowFinish) {
        }
	
        protected override void OnBeginHide(System.Action onHideFinish) {
        }
        #endregion
    }
}
