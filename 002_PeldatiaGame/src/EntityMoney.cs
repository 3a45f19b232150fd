/*
 * Turns a GameObject into a clickable money pickup. BindObject hooks mouse press and release and
 * allocates a message bubble, so it must run before clicks or Free. A press records the pointer
 * position, and a matching release counts as a click that collects the reception income.
 * Collecting hides the object, plays a sound, shows the amount in the bubble and spawns an effect.
 * Free gives the bubble back to its manager.
 */
using UnityEngine;
using Peldatia;
using Peldatia.Framework;
using Peldatia.FirmWare;

namespace Peldatia.Game
{
    public class EntityMoney : Entity
    {
        public bool IsVisible => GameObject.activeSelf;
        private Peldatia.FirmWare.WorldEventAdaptor _entityAdaptor;
        private System.Action _clickCallback;
        private Vector3 _clickVector;
        private BubbleMsg _bubbleMsg;
        private InComeModel _incomeModel;
        public override void BindObject(GameObject go)
        {
            base.BindObject(go);
            _incomeModel = GamePlayer.GetModel<InComeModel>();
            _entityAdaptor = go.GetOrAddComponent<Peldatia.FirmWare.WorldEventAdaptor>();
            _entityAdaptor.onMouseDown += OnClickEntityRoomDown;
            _entityAdaptor.onMouseUp += OnClickEntityRoomUp;
            _clickCallback = GetInCome;
            _bubbleMsg = BubbleManager.Alloc(GameObject.transform, null);
        }

        public void AttachTo(Transform parent)
        {
            GameObject.transform.Attach(parent);
            GameObject.transform.localPosition = Vector3.zero;
        }

        //点击获取收入
        private void GetInCome()
        {
            GameObject.SetActivate(false);
            AudioT.PlayGeneralAudio(5, AudioChannel.Ui, 1);
            long lIncome = _incomeModel.GetReceptionInCome();
            _bubbleMsg.ShowMoney(Tables.tAttribute.AttributeValueConverToOperatorString(Attributes.AddCash, lIncome));
            EffectT.CreateEffect(8, LayerDefine.Effect, LoaderMgr.Priority.EFFECT, false, true, false, true, delegate (Effect effect)
            {
                if (effect != null)
                {
                    // Runs when the effect is ready and places it 2 units below the pickup; a null
                    // effect is skipped.
                    effect.transform.position = new Vector3(GameObject.transform.position.x, GameObject.transform.position.y - 2f, GameObject.transform.position.z);
                }
            });
        }

        public void ShowEntityMoney()
        {
            GameObject.SetActivate(true);
        }

        public void HideEntityMoney()
        {
            GameObject.SetActivate(false);
        }

        private void OnClickEntityRoomDown(Peldatia.FirmWare.WorldEventAdaptor worldEventAdaptor)
        {
            if (Input.GetMouseButtonDown(0) && !EngineExtensions.IsPointerOverGameObject())
            {
                // Only left presses off the UI are recorded; otherwise the previous position is
                // kept.
                _clickVector = Input.mousePosition;
            }
        }

        private void OnClickEntityRoomUp(Peldatia.FirmWare.WorldEventAdaptor worldEventAdaptor)
        {
            // Treats the release as a click only if the pointer moved under 10 pixels: a press at
            // (100,100) and release at (106,107) is about 9.2 away and collects, while (110,100)
            // is exactly 10 and does not.
            if (Input.GetMouseButtonUp(0) && Vector3.Distance(_clickVector, Input.mousePosition) < 10 &&
                !EngineExtensions.IsPointerOverGameObject())
            {
                _clickCallback?.Invoke();
            }
        }
        public override void Free()
        {
            base.Free();
            // The null reset keeps a second Free from returning the bubble twice.
            if (_bubbleMsg != null)
            {
                BubbleManager.Free(_bubbleMsg);
                _bubbleMsg = null;
            }
        }
    }
}
