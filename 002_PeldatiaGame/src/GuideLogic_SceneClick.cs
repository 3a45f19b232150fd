/*
 * A scene-click guide step that lifts its UI above the full-screen layer and dims the screen with
 * a mask whose hole tracks a scene entity. The step ends when the player clicks inside the hole
 * the configured number of times, or presses skip. BindComponent caches the child nodes first, and
 * InitGuideLogicComponents then starts a coroutine that moves the hole, the masker and the effects
 * onto the entity every frame. It also loads the mask texture, asks the camera to zoom in, and
 * creates the configured effects in parallel. Free releases the effects, stops following, clears
 * handlers and resets the mask before the base cleanup runs.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Peldatia.Base;
using Peldatia.Framework;
using Peldatia.FirmWare;
using Peldatia.Framework.Common;
using Peldatia.Game.Tables;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using EventAdaptor = Peldatia.FirmWare.EventAdaptor;

namespace Peldatia.Game
{
	public class GuideLogic_SceneClick : GuideLogic_Base
	{
		/// <summary>
		/// The guide root's RectTransform; screen points are converted into its local space, so
		/// every anchoredPosition written by the follow loop shares this space.
		/// </summary>
		protected RectTransform SelfCanvas { get; private set; }
		protected GameObject MaskRoot { get; set; }
		protected EventAdaptor MaskEventAdaptor { get; set; }
		protected Image VisualMask { get; set; }
		protected RectTransform Masker { get; set; }
		protected RawImage MaskerImg { get; set; }
		protected EventAdaptor SkipButton { get; set; }
		protected RectTransform EffectRoot { get; set; }
		protected Coroutine FollowTween { get; set; }
		private EventAdaptor RaycastAdaptor { get; set; }
		private RectTransform RaycastAdaptorRect { get; set; }
		private Effect DragEffectTips { get; set; }

		protected List<Effect> Effectes { get; } = new List<Effect>();
		private uint TargetObjId { get; set; }
		/// <summary>
		/// GameObject of the entity with config id roomAregionId; the follow coroutine reads its
		/// position every frame.
		/// </summary>
		private GameObject TargetClickCompment { get; set; }

		private GuideLogicConditionEvent _conditionResult;
		/// <summary>
		/// Counts accepted clicks in the hole; it is reset in BindComponent and compared against
		/// clickTimes.
		/// </summary>
		private int _clickTimes;
		/// <summary>
		/// Config indexes of the created effects, kept ascending and parallel to Effectes, so an
		/// effect's list slot matches its entry in effectPosArray even when loads finish out of
		/// order.
		/// </summary>
		private readonly List<int> _effectIndexes = new List<int>();

		public override void BindComponent(GameObject root)
		{
			base.BindComponent(root);
			MaskRoot = GameObject.FindByPath("MaskRoot");
			MaskEventAdaptor = MaskRoot.GetComponent<EventAdaptor>();
			VisualMask = MaskRoot.FindByType<Image>("VisualMask");
			Masker = GameObject.FindByType<RectTransform>("Masker");
			MaskerImg = Masker.GetComponent<RawImage>();
			SkipButton = GameObject.FindByType<EventAdaptor>("SkipButton");
			EffectRoot = GameObject.FindByType<RectTransform>("EffectRoot");
			RaycastAdaptor = GameObject.FindByType<EventAdaptor>("RaycastAdaptor");
			RaycastAdaptorRect = RaycastAdaptor.GetComponent<RectTransform>();
			SelfCanvas = GameObject.GetOrAddComponent<RectTransform>();
			_clickTimes = 0;
		}


		public override void InitGuideLogicComponents()
		{
			base.InitGuideLogicComponents();
			// If the group event's condition is not complete, the step ends at once with code
			// 65561 and nothing below runs.
			if (!GuideGroupEventData.EventIsComplete())
			{
				RetCode = 65561;
				Free();
				return;
			}
			//1.初始化跟随的目标物体
			InitTargetObjId();
			//2.置顶
			GameObject.transform.Attach(UIManager.GetUILayerParent(eUILayerType.FullScreen));
			GameObject.transform.SetAsLastSibling();
			var mCanvas = SelfCanvas.gameObject.GetComponent<Canvas>();
			// Sorts the guide canvas two above the full-screen layer canvas, so with that layer at
			// 100 the guide draws at 102.
			mCanvas.sortingOrder = UIManager.UILayerRoot[eUILayerType.FullScreen].GetComponent<Canvas>().sortingOrder + 2;
			//3.掩码相关处理
			VisualMask.gameObject.SetActivate(CurLogicData.maskStatus == 0);
			MaskRoot.gameObject.SetActivate(CurLogicData.maskStatus != 2);
			MaskEventAdaptor.onPointerClick += (adap, data) =>
			{
				CancelTMPTween();
			};
			// Drops any handlers left on the skip button before adding OnSkip, so one press calls
			// OnSkip once.
			SkipButton.ClearEvent();
			SkipButton.onPointerClick += OnSkip;
			SkipButton.gameObject.SetActivate(GuideGroupEventData.TableData.allowSkip);
			//4.射线检测处理
			SetRaycastArgs();
			//5.生成遮罩贴图
			if (VisualMask.gameObject.activeSelf)
			{
				Masker.gameObject.SetActive(true);
				LoaderMgr.LoadAsync(CurLogicData.maskImg, LoadingSetting.Instance.GetLoadUi, LoaderMgr.Channel.UI,
					LoaderMgr.Priority.HIGHT_PRIORITY, true, (code, asset) =>
					{
						// A failed load is only logged; the masker stays without a texture and the
						// guide continues.
						if (code != 0)
						{
							ULogger.Error(ULogModule.None, "{0} Texture {1} loadFaild", "MaskerImg", CurLogicData.maskImg);
							return;
						}
						MaskerImg.texture = asset as Texture2D;
					});
				DoGuideMaskAnim();
			}
			//6.指引目标特效生成
			if (CurLogicData.effectIdArray != null && CurLogicData.effectIdArray.Length != 0)
			{
				var cnt = CurLogicData.effectIdArray.Length;
				// Each entry is a task that takes a completion callback; Parallel runs them all
				// and then calls OnEffectCreated.
				var ret = CapacitiblePool<CapList<System.Action<System.Action<int>>>>.Alloc(cnt);
				for (var i = 0; i < cnt; i++)
				{
					// Copies the loop variable so each closure keeps its own index.
					var effectIndex = i;
					ret.Add((cb) =>
					{
						var table = Table<tEffectRes>.FindItemByID(CurLogicData.effectIdArray[effectIndex]);
						EffectManager.CreateEffect(table.path, LayerDefine.UI, LoaderMgr.Priority.HIGHT_PRIORITY, false, false, false,
							false, (effect) =>
							{
								if (effectIndex >= CurLogicData.effectIdArray.Length)
								{
									cb(65561);
									return;
								}
								effect.Canvas = UIManager.GetUILayerParent(eUILayerType.Guide).GetComponent<Canvas>();
								effect.transform.Attach(EffectRoot, false);

								// With a delay, the effect is parked off-screen at x = -2000 until
								// the timer in OnEffectCreated places it.
								if (CurLogicData.delay > 0f)
									effect.transform.localPosition = new Vector3(-2000f, 0f, 0f); //等位置确定好了再显示
								else
									effect.transform.localPosition = GetEffectLocalPos(CurLogicData.effectPosArray[effectIndex],
										CurLogicData.effectPosType[effectIndex]);

								// Sorted insert: if indexes arrive as 2, 0, 1, the lists become
								// [2], then [0,2], then [0,1,2].
								var pos = 0;
								while (pos < _effectIndexes.Count && _effectIndexes[pos] < effectIndex)
									pos++;
								_effectIndexes.Insert(pos, effectIndex);
								Effectes.Insert(pos, effect);
								cb(0);
							});
					});
				}
				AsyncHelper.Parallel(ret, OnEffectCreated);
			}
			else
			{
				// With no effects configured, children left under EffectRoot are removed.
				EffectRoot.clearChild();
			}
		}

		private void CancelTMPTween()
		{
			OnClickBubble();
		}

		/// <summary>
		/// At the end of each frame, projects the target's world position to the screen (through
		/// Camera.main, or the UI camera when isUI is set), converts it into SelfCanvas space, and
		/// moves the hole, the masker and each effect there, with effect i offset by
		/// effectPosArray[i]. It loops until CancelFollowTween stops it.
		/// </summary>
		IEnumerator FollowTargetComponent(bool isUI)
		{
			while (true)
			{
				yield return new WaitForEndOfFrame();
				Vector2 v;
				if (!isUI)
				{
					v = RectTransformUtility.WorldToScreenPoint(Camera.main, TargetClickCompment.transform.position);
					RectTransformUtility.ScreenPointToLocalPointInRectangle(SelfCanvas, v,
						UINode.UiCamera, out v);
				}
				else
				{
					v = RectTransformUtility.WorldToScreenPoint(UINode.UiCamera, TargetClickCompment.transform.position);
					RectTransformUtility.ScreenPointToLocalPointInRectangle(SelfCanvas, v,
						UINode.UiCamera, out v);
				}
				RaycastAdaptorRect.anchoredPosition = v;
				Masker.anchoredPosition = v;
				if (Effectes.Count > 0)
				{
					for (var i = 0; i < Effectes.Count; i++)
					{
						var rect = Effectes[i].gameObject.GetComponent<RectTransform>();
						rect.anchoredPosition = v + CurLogicData.effectPosArray[i];
					}
				}
			}
		}

		/// <summary>
		/// Does nothing when no follow coroutine is running; otherwise it stops the coroutine and
		/// drops the target.
		/// </summary>
		private void CancelFollowTween()
		{
			if (FollowTween != null)
			{
				SingletonBehaviour<CoroutineManager>.Instance.StopCoroutine(FollowTween);
				FollowTween = null;
				TargetClickCompment = null;
			}
		}

		/// <summary>
		/// Type 0 treats source as a world point and converts it into EffectRoot space; 1 uses it
		/// as is; 2 treats it as local to the hole rect, so it becomes an offset from the hole; any
		/// other value goes through ScreenExtensions.AdjustScreenPos.
		/// </summary>
		private Vector2 GetEffectLocalPos(Vector2 source, uint type)
		{
			Vector2 ret;
			switch (type)
			{
				case 0:
					ret = EffectRoot.InverseTransformPoint(source);
					break;
				case 1:
					ret = source;
					break;
				case 2:
					var pos = RaycastAdaptor.GetComponent<RectTransform>().TransformPoint(source);
					ret = EffectRoot.InverseTransformPoint(pos);
					break;
				default:
					ret = ScreenExtensions.AdjustScreenPos(source);
					break;
			}

			return ret;
		}

		private void SetRaycastArgs()
		{
			var rect = RaycastAdaptor.GetComponent<RectTransform>();
			// Centred anchors and pivot make offect an offset from the canvas centre. maskType 0
			// gives a square hole of side maskRadius; any other type gives maskSizeW by maskSizeH.
			rect.pivot = Vector2.one * 0.5f;
			rect.anchorMax = Vector2.one * 0.5f;
			rect.anchorMin = Vector2.one * 0.5f;
			rect.anchoredPosition = CurLogicData.offect;
			if (CurLogicData.maskType == 0)
			{
				rect.sizeDelta = new Vector2(CurLogicData.maskRadius, CurLogicData.maskRadius);
			}
			else
			{
				rect.sizeDelta = new Vector2(CurLogicData.maskSizeW, CurLogicData.maskSizeH);
			}
			// Clicks inside the hole are handled on pointer-up and ignored while CanNotTouch is
			// set.
			RaycastAdaptor.onPointerUp += (adap, data) =>
			{
				if (CanNotTouch)
				{
					return;
				}
				OnTargetComponentClik(adap, data);
			};
		}

		/// <summary>
		/// Zooms the camera to the target entity when it exists. The masker then copies the hole's
		/// rect, starts at 5x scale and shrinks to 1x over 0.5 s, so the darkened area closes in on
		/// the hole.
		/// </summary>
		private void DoGuideMaskAnim()
		{
			ULogger.Log(ULogModule.None, "对焦方式未补充");
			var entity = EntityManager.GetEntityByConfigId(CurLogicData.roomAregionId);
			if (entity != null)
			{
				EventCollection.CameraZoomTargetEvent.targetPos = entity.GameObject.transform.position;
				EventCollection.CameraZoomTargetEvent.zoomType =
					CameraZoomType.NormalZoom;
				EventCollection.CameraZoomTargetEvent.keepOffset = true;
				EventEmitter.Emit(EventCollection.CameraZoomTargetEvent);
			}

			//直接取RaycastAdaptor的Rect属性，做遮罩掩码从大变小动画
			var maskRect = RaycastAdaptor.GetComponent<RectTransform>();
			Masker.anchorMax = maskRect.anchorMax;
			Masker.anchorMin = maskRect.anchorMin;
			Masker.anchoredPosition = maskRect.anchoredPosition;
			Masker.sizeDelta = maskRect.sizeDelta;
			Masker.localScale = new Vector3(5f, 5f, 5f);
			Masker.DOScale(Vector3.one, 0.5f);
		}

		/// <summary>
		/// isUI stays false, so the target is projected through the main camera; an id of 0 means
		/// no target is followed.
		/// </summary>
		private void InitTargetObjId()
		{
			var isUI = false;
			TargetObjId = CurLogicData.roomAregionId;
			if (TargetObjId != 0)
			{
				TargetClickCompment = EntityManager.GetEntityByConfigId(TargetObjId).GameObject;
			}

			if (TargetClickCompment != null)
			{
				FollowTween = SingletonBehaviour<CoroutineManager>.Instance.StartCoroutine(FollowTargetComponent(isUI));
			}
		}

		/// <summary>
		/// Treats the given point as screen coordinates and converts it into the canvas's local
		/// space, using the canvas's Camera component.
		/// </summary>
		private Vector2 WordToCanvasPos(Canvas canvas, Vector3 world)
		{
			RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, world,
				canvas.GetComponent<Camera>(), out var v);
			return v;
		}

		/// <summary>
		/// Only SceneClick steps react here. Each click is forwarded to the entity and counted;
		/// with clickTimes 3, the third click ends the step with RetCode 0, and a clickTimes of 0
		/// or 1 ends it on the first click.
		/// </summary>
		private void OnTargetComponentClik(EventAdaptor adaptor, PointerEventData data)
		{
			if (CurLogicData.funcType != GuideFunc.SceneClick)
			{
				return;
			}
			ULogger.Log(ULogModule.None, "点击事件未补充");
			var e = EntityManager.GetEntityByConfigId(CurLogicData.roomAregionId);
			e.OnClick();
			_clickTimes++;
			if (_clickTimes < CurLogicData.clickTimes)
			{
				return;
			}
			RetCode = 0;
			Free();
		}

		private void OnSkip(EventAdaptor adaptor, PointerEventData data)
		{
			// Unsubscribes first so further presses do nothing while the step frees.
			SkipButton.onPointerClick -= OnSkip;
			RetCode = 0;
			Free();
		}

		/// <summary>
		/// Returns when no effect exists or uiDragEffectIndex is out of range. With a delay, the
		/// effects are placed at their configured positions when the timer fires. The drag effect
		/// is then hooked to its animation events.
		/// </summary>
		private void OnEffectCreated(int code)
		{
			if (Effectes == null || Effectes.Count <= 0 || CurLogicData.uiDragEffectIndex >= Effectes.Count)
			{
				return;
			}

			if (CurLogicData.delay > 0f)
			{
				TimerMgr.StartTimeTick(CurLogicData.delay, (info) =>
				{
					if (Effectes != null && Effectes.Count > 0)
					{
						for (var i = 0; i < Effectes.Count; i++)
						{
							Effectes[i].transform.localPosition = GetEffectLocalPos(CurLogicData.effectPosArray[i],
								CurLogicData.effectPosType[i]);
						}
					}
				});
			}

			DragEffectTips = Effectes[CurLogicData.uiDragEffectIndex];
			DragEffectTips.onAnimationEvent += OnAnimationEvent;
		}

		/// <summary>
		/// Drives a loop: "StartFinish" moves the drag effect to its target over uiDragDuration,
		/// and completing the move plays "End". "EndFinish" snaps the effect back to its start
		/// position and plays "Start", which repeats the cycle until Free.
		/// </summary>
		private void OnAnimationEvent(WorldEventAdaptor adaptor, AnimationEvent ev)
		{
			if (ev.stringParameter == "StartFinish")
			{
				Vector2 targetP =
					GetEffectLocalPos(CurLogicData.uiDragTargetPoint, CurLogicData.uiDragTargetPosType);
				DragEffectTips.transform.DOLocalMove(targetP, CurLogicData.uiDragDuration).OnComplete(
					MoveEffectCompleted);
			}

			if (ev.stringParameter == "EndFinish" && DragEffectTips != null)
			{
				DragEffectTips.PlayAnimation("Start");
				DragEffectTips.transform.localPosition =
					GetEffectLocalPos(CurLogicData.effectPosArray[CurLogicData.uiDragEffectIndex],
						CurLogicData.effectPosType[CurLogicData.uiDragEffectIndex]);
			}
		}

		private void MoveEffectCompleted()
		{
			DragEffectTips?.PlayAnimation("End");
		}

		public override void Free()
		{
			// Effects are freed before both parallel lists are cleared, so the lists are empty for
			// the next run.
			for (int i = 0, length = Effectes.Count; i < length; i++)
			{
				Effectes[i].Free();
			}

			Effectes.Clear();
			_effectIndexes.Clear();

			CancelFollowTween();
			MaskEventAdaptor.ClearEvent();
			VisualMask.enabled = true;
			Masker.gameObject.SetActive(false);
			MaskerImg.texture = null;
			CancelTMPTween();
			_conditionResult = null;

			//检测删除线将回收对象置空，在Free的时候需要告诉引导插件解除绑定的关联性
			RaycastAdaptor.ClearEvent();

			// Kills the drag tween and unhooks the event so the loop stops, then puts the effect
			// back at its start position.
			if (DragEffectTips != null)
			{
				DOTween.Kill(DragEffectTips.transform);
				DragEffectTips.onAnimationEvent -= OnAnimationEvent;
				DragEffectTips.transform.localPosition =
					GetEffectLocalPos(CurLogicData.effectPosArray[CurLogicData.uiDragEffectIndex],
						CurLogicData.effectPosType[CurLogicData.uiDragEffectIndex]);
				DragEffectTips = null;
			}

			// Base cleanup runs last, after all local state is reset.
			base.Free();
		}
	}
}
