/*
 * Base for UI views. Init loads the prefab named after the concrete class, instantiates it
 * inactive under the pool root and loads the view's private atlas. OnShow attaches the root to its
 * layer and plays the show transition; OnHide plays the hide transition and parks the root in the
 * pool. OnDestory hides without animation, then destroys the root and unloads the atlas. Input
 * stays locked under the view's name from the start of each transition to its end, and status
 * events carrying Uuid and ViewId report every stage. Init must have completed before OnShow or
 * OnHide, since both use ViewRoot.
 */
using System;
using DG.Tweening;
using Peldatia.Base;
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;

namespace Peldatia.Game
{
    public abstract class View
    {
        /// <summary>
        /// Sent with every status event, so listeners can tell apart instances of the same view.
        /// </summary>
        public ulong Uuid = UUID.newID;

        protected View()
        {
            ViewName = GetType().Name;
            // For example, a subclass named ShopView loads "UI/View/ShopView.prefab".
            PrefabResPath = $"UI/View/{ViewName}.prefab";
        }

        public abstract eCachePriority CachePriority { get; }

        public abstract eVIEW_ID ViewId { get; }

        public abstract eUILayerType LayerType { get; }

        public GameObject ViewRoot { get; private set; }
        public DOTweenSequence ViewSequence { get; private set; }
        public CanvasGroup CanvasGroup { get; private set; }

        public virtual string[] UGUIAtalsNames => null;
        public MonoAdaptor MonoAdaptor { get; private set; }

        public event Action OnShowedEvent
        {
            add => _onShowd += value;
            remove => _onShowd -= value;
        }

        public event Action OnHidedEvent
        {
            add => _onHided += value;
            remove => _onHided -= value;
        }


        public event Action OnDestoryEvent
        {
            add => _onDestory += value;
            remove => _onDestory -= value;
        }

        public bool IsShowed { get; private set; }
        public bool IsReady { get; private set; }
        public bool IsInit { get; private set; }
        public string ViewName { get; private set; }
        private string PrefabResPath { get; }
        private bool IsDestroying { get; set; }
        private Action _onShowd;
        private Action _onHided;
        private Action _onDestory;
        private Action<int> _tempCallback;

        private Sequence _transitionTween;

        public void Init(Action<int> callback)
        {
            // IsInit becomes true only inside the load callback below.
            if (IsInit)
                return;
            LoaderMgr.LoadAsync(PrefabResPath, LoadingSetting.Instance.GetLoadUi, LoaderMgr.Channel.UI, LoaderMgr.Priority.UI, false, (code, obj) =>
            {
                ViewRoot = LoaderMgr.InstanceSync(obj, UINode.PoolRoot) as GameObject;
                ViewRoot.name = ViewName;
                MonoAdaptor = ViewRoot.GetComponent<MonoAdaptor>();
                ViewSequence = ViewRoot.GetComponent<DOTweenSequence>();
                CanvasGroup = ViewRoot.GetOrAddComponent<CanvasGroup>();
                // Kept inactive under the pool root until OnShow.
                ViewRoot.SetActivate(false);
                IsInit = true;
                // OnInited and callback run only after the atlas has loaded, and callback receives
                // the atlas load code.
                AtlasMgr.LoadUIPrivateAtlas(ViewName, UGUIAtalsNames, code_0 =>
                {
                    OnInited();
                    callback?.Invoke(code_0);
                });
            }, null, float.MaxValue);
        }

        public virtual void OnShow(Action<int> callback, params object[] args)
        {
            GameAnalytics.NewBusinessEvent("page_open", "{\"name\":\"" + ViewRoot.transform.name + "\"}");
            IsShowed = true;
            // Completing the old tween first lets a pending tween-driven hide finish, re-pooling
            // the root and firing its callback, before this show reattaches the root, activates it
            // and stores the new callback.
            _transitionTween?.Kill(true);
            ViewRoot.transform.Attach(UIManager.UILayerRoot[LayerType]);
            _tempCallback = callback;
            ViewRoot.SetActivate(true);
            OnBeginShow(OnEndShow);
        }

        public virtual void OnHide(Action<int> callback)
        {
            GameAnalytics.NewBusinessEvent("page_close", "{\"name\":\"" + ViewRoot.transform.name + "\"}");
            _transitionTween?.Kill(true);
            IsShowed = false;
            IsReady = false;
            _tempCallback = callback;

            // While destroying, the animation is skipped and the hide ends at once.
            if (!IsDestroying)
                OnBeginHide(OnEndHided);
            else
                OnEndHided();
        }

        public virtual void OnInited()
        {
            EventEmitter.Emit(new SomeViewStatusChange()
            {
                viewUUid = Uuid,
                status = SomeViewStatusChange.Status.Created,
                ViewId = ViewId
            });
        }

        public Vector3 GetViewScale()
        {
            return ViewRoot.transform.localScale;
        }

        public void SetViewScale(Vector3 lScale)
        {
            ViewRoot.transform.localScale = lScale;
        }

        protected virtual void OnBeginShow(Action onShowFinish)
        {
            UIManager.LockInput(ViewName);
            if (ViewSequence != null)
            {
                ViewRoot.transform.localScale = Vector3.one;
                CanvasGroup.alpha = 1;
                ViewSequence.ClearOnComplete();
                ViewSequence.AddOnComplete(onShowFinish);
                ViewSequence.Play();
            }
            else
            {
                // Starts collapsed and transparent. The tween scales to 1 over 0.2 s while fading
                // in over 0.15 s, overshoots to 1.02 over 0.1 s and settles back to 1 over 0.1 s,
                // for 0.4 s in all.
                ViewRoot.transform.localScale = new Vector3(0, 0, 1);
                CanvasGroup.alpha = 0;

                _transitionTween = DOTween.Sequence();
                _transitionTween.Append(DOTween.To(GetViewScale, SetViewScale, Vector3.one, 0.2f));
                _transitionTween.Join(CanvasGroup.DOFade(1, 0.15f));
                _transitionTween.Append(DOTween.To(GetViewScale, SetViewScale, new Vector3(1.02f, 1.02f, 1), 0.1f));
                _transitionTween.Append(DOTween.To(GetViewScale, SetViewScale, Vector3.one, 0.1f));
                _transitionTween.OnComplete(() => { onShowFinish?.Invoke(); });
            }
        }

        protected virtual void OnEndShow()
        {
            // Invoked once and then cleared, so a later show or hide can't fire it again.
            _tempCallback?.Invoke(0);
            _tempCallback = null;
            _onShowd?.Invoke();
            IsReady = true;
            EventEmitter.Emit(new SomeViewStatusChange()
            {
                viewUUid = Uuid,
                status = SomeViewStatusChange.Status.Showed,
                ViewId = ViewId
            });
            // Forces the final scale and alpha, whichever transition ran.
            ViewRoot.transform.localScale = Vector3.one;
            CanvasGroup.alpha = 1;
            UIManager.UnlockInput(ViewName);
        }

        protected virtual void OnBeginHide(Action onHideFinish)
        {
            UIManager.LockInput(ViewName);
            if (ViewSequence != null)
            {
                ViewSequence.ClearOnComplete();
                ViewSequence.AddOnComplete(onHideFinish);
                // Plays the same sequence used for showing, backwards.
                ViewSequence.PlayReverse();
            }
            else
            {
                _transitionTween.Kill(true);
                _transitionTween = DOTween.Sequence();
                // Collapses to zero scale over 0.2 s while fading out over 0.15 s.
                _transitionTween.Append(DOTween.To(GetViewScale, SetViewScale, new Vector3(0, 0, 1), 0.2f));
                _transitionTween.Join(CanvasGroup.DOFade(0, 0.15f));
                _transitionTween.OnComplete(() => { onHideFinish?.Invoke(); });
            }
        }

        protected virtual void OnEndHided()
        {
            // Parks the root inactive under the pool root; scale and alpha are then restored to
            // their defaults after the hide.
            ViewRoot.transform.Attach(UINode.PoolRoot);
            ViewRoot.SetActivate(false);
            _onHided?.Invoke();
            _tempCallback?.Invoke(0);
            _tempCallback = null;
            ViewRoot.transform.localScale = Vector3.one;
            CanvasGroup.alpha = 1;
            EventEmitter.Emit(new SomeViewStatusChange()
            {
                viewUUid = Uuid,
                status = SomeViewStatusChange.Status.Hided,
                ViewId = ViewId
            });
            UIManager.UnlockInput(ViewName);
        }

        /// <summary>
        /// 检查资源数量是否足够
        /// </summary>
        public virtual bool AssetsIsEnough()
        {
            // Defaults to true; subclasses override this to report when assets fall short.
            return true;
        }

        public virtual void OnDestory()
        {
            // Makes OnHide skip the animation; OnEndHided then passes 0 to OnDestoryed through
            // _tempCallback.
            IsDestroying = true;
            OnHide(OnDestoryed);
        }

        private void OnDestoryed(int code)
        {
            IsShowed = false;
            IsReady = false;
            // Emitted after the Hided status that OnEndHided has already sent.
            EventEmitter.Emit(new SomeViewStatusChange()
            {
                viewUUid = Uuid,
                status = SomeViewStatusChange.Status.Destory,
                ViewId = ViewId
            });
            IsDestroying = false;
            _onDestory?.Invoke();
            // Releases what Init loaded: the instantiated root and the view's private atlas.
            LoaderMgr.DestorySync(ViewRoot);
            AtlasMgr.UnLoadUIPrivateAtlas(ViewName);
        }

        protected bool ContaninsSprite(string spriteName)
        {
            // Looks in the private atlas keyed by ViewName, which Init loads.
            return AtlasMgr.ContainsSprite(ViewName, spriteName);
        }

        protected Sprite GetSprite(string spriteName)
        {
            return AtlasMgr.GetSprite(ViewName, spriteName);
        }
    }
}
