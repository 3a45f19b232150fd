/*
 * Shows two kinds of stacked toast tips, plain and earn, from pooled prefabs under the tips view.
 * Requests come in as TipsEvent and EarnTipsEvent through the emitter, or as a JSON array from the
 * view's SDK adaptor. Their TipParam values wait in Params or EarnParams, and each ShowTips call
 * takes at most one of them off the front. Startup creates the view once and InitView warms both
 * pools; nothing is shown until a pool's callback sets its ready flag. Each frame OnUpdate ticks
 * live items and recycles finished ones, and OnExited recycles everything and detaches the frame
 * and SDK handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Base;
using DG.Tweening;
using Peldatia;
namespace Peldatia.Game
{
    /// <summary>
    /// Data for one tip: its text, a position and an alpha that starts at half opacity.
    /// </summary>
    public class TipParam
    {
        public string Content { get; set; }

        public Vector3 Position { get; set; }

        public float Alpha { get; set; } = 0.5f;

        /// <summary>
        /// Resets the text to empty and the alpha to its 0.5 default so the instance can be reused;
        /// Position is left as it was.
        /// </summary>
        public void Clear()
        {
            Content = string.Empty;
            Alpha = 0.5f;
        }
    }

    public class BtnTipsParam
    {
        public string Title { get; set; } = null;

        public string Content { get; set; }

        public string IconName{ get; set; } = null;

        public string BtnTxt{ get; set; } = null;

        public bool ShowBtn{ get; set; } = false;

        public  System.Action<EventAdaptor,UnityEngine.EventSystems.PointerEventData> action{ get; set; } = null;
        /// <summary>
        /// Title, Content and IconName become empty strings, not the null their initializers give,
        /// and the click handler is dropped.
        /// </summary>
        public void Clear()
        {
            Title = string.Empty;
            Content = string.Empty;
            IconName = string.Empty;

            action = null;
        }
    }
    public class TipsController : Controller
    {
        private UIPropTipsView uIPropTipsView;

        public UITipsView View { get; set; }

        /// <summary>
        /// Live plain tips in arrival order, with index 0 the oldest; OnUpdate ticks and removes
        /// them and CheckList limits how many stay active.
        /// </summary>
        public List<TipItem> TipsList = new List<TipItem>();

        /// <summary>
        /// First-in-first-out queue of pending plain tips: the event handler appends to it and
        /// ShowTips(0) takes index 0.
        /// </summary>
        public List<TipParam> Params = new List<TipParam>();

        /// <summary>
        /// Live earn tips, ticked and recycled by OnUpdate like the plain ones.
        /// </summary>
        public List<EarnTipItem> EarnTipsList = new List<EarnTipItem>();

        /// <summary>
        /// Queue of pending earn tips, filled by the earn event and the SDK path and read by
        /// ShowTips(1).
        /// </summary>
        public List<TipParam> EarnParams = new List<TipParam>();

        /// <summary>
        /// Local start position under View.Content for every newly placed tip.
        /// </summary>
        private Vector3 defaultPos = new Vector3(0, -80, 0);
        /// <summary>
        /// Runs base startup first, then creates or re-shows the view.
        /// </summary>
        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);
            ShowView();
        }

        /// <summary>
        /// Routes TipsEvent to the plain handler and EarnTipsEvent to the earn handler.
        /// </summary>
        public override void OnRegisterPersistentEvent()
        {
            EventEmitter.Register(typeof(TipsEvent), OnShowTipsEvent);
            EventEmitter.Register(typeof(EarnTipsEvent), OnShowEarnTipsEvent);
        }

        /// <summary>
        /// On first use the view is created asynchronously and all setup runs in the callback, so
        /// View stays null until that callback fires. Later calls re-show the existing view and
        /// attach the SDK and per-frame handlers again.
        /// </summary>
        private void ShowView(){
            if (View == null)
            {
                UIManager.CreateView(eVIEW_ID.TIPS_VIEW,
                    (var) =>
                {
                    View = var as UITipsView;
                    UIManager.ShowView(View.Uuid);
                    InitView();
                    View.ViewAdaptor.onSdkCall += OnTipsViewAdaptorSDKCall;
                    GlobalAdaptor.Instance.monoAdaptor.update += OnUpdate;
                });
            }
            else
            {
                UIManager.ShowView(View.Uuid);
                View.ViewAdaptor.onSdkCall += OnTipsViewAdaptorSDKCall;
                GlobalAdaptor.Instance.monoAdaptor.update += OnUpdate;
            }
            
        }

        private bool isInitItem = false;

        private bool isInitEarnItem = false;

        /// <summary>
        /// Prewarms four instances of each tip prefab. Each callback sets the ready flag that
        /// ShowTips checks, so tips requested before that point are not shown then.
        /// </summary>
        private void InitView()
        {
            GameObjectPool.InitPool(View.ItemPath, 4, LoadingSetting.Instance.GetLoadUi, LoaderMgr.Priority.UI, LoaderMgr.Channel.UI,
                callback: (cb) =>
                {
                    isInitItem = true;
                });

             GameObjectPool.InitPool(View.ItemEarnPath, 4, LoadingSetting.Instance.GetLoadUi, LoaderMgr.Priority.UI, LoaderMgr.Channel.UI,
                callback: (cb) =>
                {
                    isInitEarnItem = true;
                });

        }

        /// <summary>
        /// The payload is a JSON array: element 0 picks the kind and element 1 is a language id
        /// that is turned into text. For example, [1, 42] queues an earn tip with the text for id
        /// 42 and shows it. Any kind other than 0 or 1 is only logged.
        /// </summary>
        private void OnTipsViewAdaptorSDKCall(EventAdaptor adaptor,string content)
        {
            var data = Newtonsoft.Json.Linq.JArray.Parse(content);
            var tipsType = (int)data[0];
            var tipsLanID = (uint)data[1];

            // Kind 0 skips the Params queue and is drawn at full opacity instead of the 0.5
            // default.
            if (tipsType == 0)
            {
                var param = new TipParam
                {
                    Alpha = 1,
                    Content = LanguageUtility.ToWords(tipsLanID)
                };
                ShowTips(param);
            }
            else if (tipsType == 1)
            {
                EarnParams.Add(new TipParam
                {
                    Content = LanguageUtility.ToWords(tipsLanID)
                });
                ShowTips(1);
            }

            ULogger.Dbg(0, "OnTipsViewAdaptorSDKCall tipsType:{0},tipsLanID:{1}", tipsType, tipsLanID);
        }
        
        /// <summary>
        /// Per-frame tick attached to the global mono adaptor. Items flagged NeedHide go back to
        /// the pool and leave their list; the others run their own Update.
        /// </summary>
        private void OnUpdate(MonoAdaptor obj)
        {
            for (int i = 0; i < TipsList.Count; i++)
            {
                if (TipsList[i].NeedHide)
                {
                    GameObjectPool.Recycle(TipsList[i].Root);
                    TipsList.RemoveAt(i);
                    continue;
                }

                TipsList[i].Update();
            }

            for (int i = 0; i < EarnTipsList.Count; i++)
            {
                if (EarnTipsList[i].NeedHide)
                {
                    GameObjectPool.Recycle(EarnTipsList[i].Root);
                    EarnTipsList.RemoveAt(i);
                    continue;
                }
                EarnTipsList[i].Update();
            }
        }

        /// <summary>
        /// Ignores events of any other type. Otherwise it moves the tips view to the last sibling
        /// position so new tips draw on top, queues the param and tries to show it.
        /// </summary>
        private void OnShowTipsEvent(Event evt)
        {
            var tipsEvent = evt as TipsEvent;
            if (tipsEvent == null)
            {
                return;
            }
            View.ViewRoot.transform.SetAsLastSibling();

            Params.Add(tipsEvent.Param);
            ShowTips();
        }

        private void OnShowEarnTipsEvent(Event evt)
        {
            var tipsEvent = evt as EarnTipsEvent;
            if (tipsEvent == null)
            {
                return;
            }
            View.ViewRoot.transform.SetAsLastSibling();

            EarnParams.Add(tipsEvent.Param);
            ShowTips(1);
        }

        /// <summary>
        /// Takes the oldest param of the chosen kind (0 plain, 1 earn) and binds it to a pooled
        /// instance. If the pool is not ready, or Allocate returns null, the param stays queued for
        /// a later call.
        /// </summary>
        public void ShowTips(int type = 0,uint lang = 0)
        {
            if (type == 0)
            {
                if (!isInitItem)
                {
                    return;
                }

                var tip = GameObjectPool.Allocate(View.ItemPath);
                if (tip != null)
                {                   
                    var param = Params[0];
                    Params.RemoveAt(0);
                    LoadDefaultCallback(tip,param);
                }
            }
            else if (type == 1)
            {
                if (!isInitEarnItem)
                {
                    return;
                }
                           
                var earn = GameObjectPool.Allocate(View.ItemEarnPath);
                if (earn != null)
                {
                    var param = EarnParams[0];
                    EarnParams.RemoveAt(0);
                    LoadEarnTipCallback(earn,param);
                }
            }
        }

        /// <summary>
        /// Shows the given param directly, without the Params queue. If the pool is not ready or
        /// gives no instance, this param is not kept.
        /// </summary>
        public void ShowTips(TipParam param)
        {
            if (!isInitItem)
            {
                return;
            }
                

            var tip = GameObjectPool.Allocate(View.ItemPath);
            if (tip != null)
            {
                LoadDefaultCallback(tip,param);
            }
        }

        /// <summary>
        /// CheckList runs before the new item is added, so it sees only the tips already on screen.
        /// Each new tip is parented under View.Content, placed at defaultPos and given unit scale.
        /// </summary>
        private void LoadDefaultCallback(GameObject obj,TipParam param){
            CheckList();
            obj.transform.SetParent(View.Content);
            //fix bug:用动态改变位置会产生bug.若要运行时动态改变位置必须在更新UI为设置位置
            obj.transform.localPosition = defaultPos;
            obj.transform.localScale = Vector3.one;
            var item = new TipItem();
            item.Init(obj,param);

            TipsList.Add(item);
        }

        /// <summary>
        /// Earn tips get the same placement as plain tips but skip the CheckList step.
        /// </summary>
        private void LoadEarnTipCallback(GameObject obj,TipParam param)
        {
            obj.transform.SetParent(View.Content);
            //fix bug:用动态改变位置会产生bug.若要运行时动态改变位置必须在更新UI为设置位置
            obj.transform.localPosition = defaultPos;
            obj.transform.localScale = Vector3.one;
            var item = new EarnTipItem();
            item.Init(obj,param);

            EarnTipsList.Add(item);
        }

        /// <summary>
        /// Limits the plain stack before a new tip is added. With fewer than 3 tips, all of them
        /// are made to move. With exactly 3, nothing is forced. With more than 3, the oldest is
        /// forced to hide and the rest move; for example, with 4 live tips index 0 hides and
        /// indexes 1 to 3 move.
        /// </summary>
        private void CheckList()
        {
            if (TipsList.Count < 3)
            {
                for (int i = 0, j = TipsList.Count; i < j; i++)
                {
                    TipsList[i].Enforce2Move();
                }
            }
            else
            {
                if (TipsList.Count > 3)
                {
                    TipsList[0].Enforce2Hide();

                    for (int i = 1; i < TipsList.Count; i++)
                    {
                        TipsList[i].Enforce2Move();
                    }
                }
            }
        }

        /// <summary>
        /// Same placement as LoadDefaultCallback, but it builds a SpecificTip from a language id;
        /// since TipsList holds it, SpecificTip must be assignable to TipItem.
        /// </summary>
        private void LoadNewTipCallback(GameObject tip, uint lang)
        {
            CheckList();
            tip.transform.SetParent(View.Content);
            tip.transform.localPosition = defaultPos;
            tip.transform.localScale = Vector3.one;
            var newTip = new SpecificTip();
            newTip.Init(tip, lang);
            TipsList.Add(newTip);
        }

        /// <summary>
        /// Returns every live item of both kinds to the pool and empties the plain queue; a null
        /// check guards each list.
        /// </summary>
        private void ClearTipsItem()
        {
            if(TipsList != null)
            {
                foreach (var item in TipsList)
                {
                    GameObjectPool.Recycle(item.Root);
                }
                TipsList.Clear();
            }

            if( EarnTipsList != null)
            {
                foreach (var item in EarnTipsList)
                {
                    GameObjectPool.Recycle(item.Root);
                }
                EarnTipsList.Clear();
            }

            if(Params != null)
            {
                Params.Clear();
            }
        }
        /// <summary>
        /// Tears down in order: items go back to the pool, then the view is hidden and its SDK
        /// handler removed. The per-frame handler is removed last, even when View is null.
        /// </summary>
        public override void OnExited()
        {
            base.OnExited();
            ClearTipsItem();
            if (View != null)
            {
                UIManager.HideView(View.Uuid);
                View.ViewAdaptor.onSdkCall -= OnTipsViewAdaptorSDKCall;
            }
            GlobalAdaptor.Instance.monoAdaptor.update -= OnUpdate;
        }
    }
}
