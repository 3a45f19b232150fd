/*
 * Binds the demo game screen's time text and GM button from ViewRoot and reports the view as a
 * full-screen GAME-priority view with no UGUI atlases.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Peldatia.Game
{
    public partial class UIDemoGameView : View
    {
        #region 成员变量
        public TMPro.TextMeshProUGUI tx_gameTime;
        public EventAdaptor btn_gm;
        #endregion

        #region View重载方法
        public override eCachePriority CachePriority { get => eCachePriority.GAME; }
        public override eVIEW_ID ViewId { get => eVIEW_ID.DEMOGAME_VIEW; }
        public override eUILayerType LayerType { get => eUILayerType.FullScreen; }
        public override string[] UGUIAtalsNames => new string[] {
        };
        #endregion
        
        #region 自动生成
        public override void OnInited() {     
            base.OnInited();
    
            // The time text sits three levels deep under Content/Mid/CurrTimeFrame, so moving or
            // renaming any of those nodes breaks this lookup.
            this.tx_gameTime = this.ViewRoot.FindByType<TMPro.TextMeshProUGUI>("Content/Mid/CurrTimeFrame/Tx_GameTime");
            this.btn_gm = this.ViewRoot.FindByType<EventAdaptor>("Content/Btn_Gm");
        }
        #endregion
    }
}
