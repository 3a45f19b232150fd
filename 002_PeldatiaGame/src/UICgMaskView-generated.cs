/*
 * Binds the CG mask screen's raw masker image and skip button from ViewRoot and places the view on
 * the Tip layer. Its show and hide overrides call their callbacks straight away, so both
 * transitions complete within the same call.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Peldatia.Game
{
    public partial class UICgMaskView : View
    {
        #region 成员变量
        public UnityEngine.UI.RawImage raw_masker;
        public EventAdaptor btn_skip;
        #endregion

        #region View重载方法
        public override eCachePriority CachePriority { get => eCachePriority.GAME; }
        public override eVIEW_ID ViewId { get => eVIEW_ID.CGMASK_VIEW; }
        public override eUILayerType LayerType { get => eUILayerType.Tip; }
        public override string[] UGUIAtalsNames => new string[] {
        };
        #endregion
        
        #region 自动生成
        public override void OnInited() {     
            base.OnInited();
    
            this.raw_masker = this.ViewRoot.FindByType<UnityEngine.UI.RawImage>("Raw_Masker");
            this.btn_skip = this.ViewRoot.FindByType<EventAdaptor>("MaskRoot/Btn_Skip");
        }

        /// <summary>
        /// The null-conditional call skips a null callback; no base show logic is invoked from this
        /// override.
        /// </summary>
        protected override void OnBeginShow(System.Action onShowFinish) {
            onShowFinish?.Invoke();
        }
	
        protected override void OnBeginHide(System.Action onHideFinish) {
            onHideFinish?.Invoke();
        }
        #endregion
    }
}
