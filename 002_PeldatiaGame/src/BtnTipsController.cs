/*
 * Shows a shared tips dialog whenever a BtnTipsEvent is emitted. ShowTips creates the view once
 * through UIManager and wires its cancel and quit buttons, then InitAndShow fills the title, text,
 * icon and confirm button from the event's Param and shows the view. Input is locked at the start
 * of ShowTips and unlocked at the end of InitAndShow, which also covers the asynchronous view
 * creation. Every hide path clears the confirm button's handlers, because InitAndShow adds new
 * ones on each show.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Peldatia.Game
{
    public class BtnTipsController : Controller
    {
        private UIBtnTipsView _uIBtnTipsView;

        public override void OnRegisterPersistentEvent()
        {
            base.OnRegisterPersistentEvent();
            // Persistent registration routes every BtnTipsEvent emitted after this call to
            // ShowTips.
            EventEmitter.Register(typeof(BtnTipsEvent), ShowTips);
        }

        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);
        }

        public void ShowTips(Event @event)
        {
            var btnTipsEvent = @event as BtnTipsEvent;
            // Events of any other type are ignored, and input is not locked in that case.
            if (btnTipsEvent == null) return;
            Peldatia.Framework.UIManager.LockInput();
            // The view is cached after its first creation, and only then are the cancel and quit
            // handlers attached, so each is added once.
            if (_uIBtnTipsView == null)
            {
                Peldatia.Framework.UIManager.CreateView(eVIEW_ID.BTNTIPS_VIEW, view =>
                {
                    _uIBtnTipsView = view as UIBtnTipsView;
                    
                    _uIBtnTipsView.btnCancel.onPointerClick += (x, y) =>
                    {
                        AudioT.PlayGeneralAudio(4U, AudioChannel.Ui);
                        
                        if (_uIBtnTipsView!=null && _uIBtnTipsView.IsShowed)
                        {
                            // Clearing here removes the Param.action and HideTips handlers that
                            // InitAndShow added, so they do not pile up on the next show.
                            _uIBtnTipsView.btnYes.ClearEvent();
                            _uIBtnTipsView.tipsDesc.text = null;
                            Peldatia.Framework.UIManager.HideView(_uIBtnTipsView.Uuid);
                        }
                    };
                    _uIBtnTipsView.btnQuit.onPointerClick += (x, y) =>
                    {
                        AudioT.PlayGeneralAudio(4U, AudioChannel.Ui);
                        if (_uIBtnTipsView!=null && _uIBtnTipsView.IsShowed)
                        {
                            _uIBtnTipsView.btnYes.ClearEvent();
                            _uIBtnTipsView.tipsDesc.text = null;
                            Peldatia.Framework.UIManager.HideView(_uIBtnTipsView.Uuid);
                        }
                    };
                  
                    
                    InitAndShow(btnTipsEvent);
                });
                return;
            }
            InitAndShow(btnTipsEvent);
        }

        private void InitAndShow(BtnTipsEvent btnTipsEvent)
        {
           
            _uIBtnTipsView.tipsTitle.text = btnTipsEvent.Param.Title;
            _uIBtnTipsView.tipsDesc.text = btnTipsEvent.Param.Content;
            // Falls back to the icon_tips04 sprite when the event gives no icon name;
            // SetNativeSize then sizes the image to whichever sprite was chosen.
            _uIBtnTipsView.tipsIcon.sprite = AtlasMgr.GetSprite(btnTipsEvent.Param.IconName?? "icon_tips04");
            _uIBtnTipsView.tipsIcon.SetNativeSize();
            
            _uIBtnTipsView.btnRoot.SetActive(btnTipsEvent.Param.ShowBtn);
            // Only a null BtnTxt falls back to the localized text; an empty string is shown as it
            // is.
            _uIBtnTipsView.btnYesText.text = btnTipsEvent.Param.BtnTxt == null?LanguageUtility.ToWords(99999): btnTipsEvent.Param.BtnTxt;
            _uIBtnTipsView.btnYes.onPointerClick += btnTipsEvent.Param.action;
            // HideTips is registered after the caller's action, so a click runs the action first
            // and then hides the dialog.
            _uIBtnTipsView.btnYes.onPointerClick += HideTips;
            // With no action the confirm button is hidden, though HideTips is still registered on
            // it until the next clear.
            _uIBtnTipsView.btnYes.gameObject.SetActivate(btnTipsEvent.Param.action != null);
            Peldatia.Framework.UIManager.ShowView(_uIBtnTipsView.Uuid);
            AudioT.PlayGeneralAudio(14U, AudioChannel.Ui);
            Peldatia.Framework.UIManager.UnlockInput();
        }
        public void HideTips(EventAdaptor a, PointerEventData p)
        {
            // Clearing drops both the caller's action and this handler before the view hides,
            // ready for the next InitAndShow.
            _uIBtnTipsView.btnYes.ClearEvent();
            Peldatia.Framework.UIManager.HideView(_uIBtnTipsView.Uuid);
        }

        public override void OnExited()
        {
            base.OnExited();
        }
    }
}
