/*
 * Builds one DOTween Sequence from a list of per-step animation settings edited in the inspector,
 * and drives that sequence from a MonoBehaviour. Each SequenceAnimation turns its settings into a
 * single paused tween on its Target. The component's CreateTween places each of those tweens into
 * the sequence by Append, Join or Insert, then applies the sequence-wide delay, ease, loops,
 * update mode and events. Awake builds the sequence once, OnEnable rebuilds it only when the
 * stored one is no longer active, and OnDisable pauses it. Play restarts from the beginning,
 * PlayReverse jumps to the end and runs backwards, and the other public methods forward to the
 * same stored tween.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Peldatia.Framework;

public class DOTweenSequence : MonoBehaviour
{
    public enum AddType
    {
        Append,
        Join,
        Insert
    }
    
    /// <summary>
    /// Picks the property a step animates and so the branch taken in SequenceAnimation.CreateTween.
    /// That branch casts the target to the component type the member needs: Transform,
    /// RectTransform, Graphic, CanvasGroup, Image, LayoutElement or RawImage. A target of any other
    /// type throws InvalidCastException while the sequence is being built.
    /// </summary>
    public enum DOTweenType
    {
        DOMove,
        DOMoveX,
        DOMoveY,
        DOMoveZ,
        DOLocalMove,
        DOLocalMoveX,
        DOLocalMoveY,
        DOLocalMoveZ,
        DOScale,
        DOScaleX,
        DOScaleY,
        DOScaleZ,
        DORotate,
        DOLocalRotate,
        DOAnchorPos,
        DOAnchorPosX,
        DOAnchorPosY,
        DOAnchorPosZ,
        DOAnchorPos3D,
        DOColor,
        DOFade,
        DOCanvasGroupFade,
        DOFillAmount,
        DOFlexibleSize,
        DOMinSize,
        DOPreferredSize,
        DOSizeDelta,
        DOValue,
        DORawImageUVX,
        DORawImageUVY
    }

    /// <summary>
    /// One step's serialized settings. ToValue and FromValue are Vector4 so every kind can share
    /// them: positions and sizes read x, y and, where needed, z; DOColor reads all four. DOColor,
    /// DOFade, DOCanvasGroupFade and DOFillAmount take their values on a 0–255 scale.
    /// </summary>
    [Serializable]
    public class SequenceAnimation
    {
        [Tooltip("Append：尾部连接，Join：尾部插入，Insert：指定位置插入")]
        public AddType AddType;
        
        public DOTweenType AnimationType;
        public Component Target;

        /// <summary>
        /// For DOColor each channel is divided by 255, so (255, 128, 0, 255) becomes about (1, 0.5,
        /// 0, 1). DOColor, DORotate and DOLocalRotate read only this field and never look at
        /// UseFromValue.
        /// </summary>
        public Vector4 ToValue;
        /// <summary>
        /// When UseToTarget is on and ToTarget is a live object, ToTarget replaces Target as the
        /// component that is animated. It is not read as a destination value.
        /// </summary>
        public bool UseToTarget;
        public Component ToTarget;

        /// <summary>
        /// For kinds that read it, the tween ends at FromValue and its start is pinned to the
        /// component's value at the moment the tween is built. ToValue is then unread, except by
        /// DOValue.
        /// </summary>
        public bool UseFromValue;
        public Vector4 FromValue;
        public bool SpeedBased;
        public float DurationOrSpeed;
        /// <summary>
        /// When the sequence is built for reverse play, InsertStart is added to this delay. Delay
        /// 0.2 with InsertStart 1 then gives 1.2 seconds. In forward play only Delay is used.
        /// </summary>
        public float Delay;
        [Tooltip("只用于Insert类型")]
        public float InsertStart;

        public UpdateType UpdateType;
        /// <summary>
        /// When set, EaseCurve shapes the step and Ease is ignored.
        /// </summary>
        public bool CustomEase;
        public AnimationCurve EaseCurve;
        public Ease Ease;
        public int Loops;
        public LoopType LoopType;
        public bool Snapping;

        /// <summary>
        /// CreateTween on the component attaches these to this step's own tween, not to the
        /// sequence, so they fire at the step's start, on each of its updates and at its end.
        /// </summary>
        public UnityEvent OnPlay;
        public UnityEvent OnUpdate;
        public UnityEvent OnComplete;

        /// <summary>
        /// Builds the step in two switches. The first picks a DOTween call for AnimationType and
        /// yields null for any kind it does not list. The second, when a tween exists, applies
        /// ease, delay, update type and loops. It also links the tween to the target's GameObject
        /// so the tween is killed when that object is disabled, and pauses it so only the owning
        /// sequence drives it. The method returns null when no tween was made.
        /// </summary>
        public Tween CreateTween(bool reverse)
        {
            // The implicit bool of a Unity object is false for both null and destroyed objects, so
            // a missing ToTarget falls back to Target.
            var target = UseToTarget && ToTarget ? ToTarget : Target;
            
            // Wherever ChangeStartValue appears, the start value is read from the component right
            // now, at build time, not when the step begins playing. DORotate and DOLocalRotate use
            // RotateMode.FastBeyond360, so a ToValue of (0, 720, 0) turns two full turns instead
            // of taking the short way. DOFade, DOCanvasGroupFade and DOFillAmount divide x by 255,
            // so an x of 128 gives about 0.5.
            return AnimationType switch
            {
                DOTweenType.DOMove => UseFromValue
                    ? ((Transform)target).DOMove(new Vector3(FromValue.x, FromValue.y, FromValue.z),
                            DurationOrSpeed,
                            SpeedBased)
                        .ChangeStartValue(((Transform)target).position)
                    : ((Transform)target).DOMove(new Vector3(ToValue.x, ToValue.y, ToValue.z), DurationOrSpeed,
                        SpeedBased),

                DOTweenType.DOMoveX => UseFromValue
                    ? ((Transform)target).DOMoveX(FromValue.x, DurationOrSpeed, SpeedBased)
                        .ChangeStartValue(((Transform)target).position)
                    : ((Transform)target).DOMoveX(ToValue.x, DurationOrSpeed, SpeedBased),

                DOTweenType.DOMoveY => UseFromValue
                    ? ((Transform)target).DOMoveY(FromValue.y, DurationOrSpeed, SpeedBased)
                        .ChangeStartValue(((Transform)target).position)
                    : ((Transform)target).DOMoveY(ToValue.y, DurationOrSpeed, SpeedBased),

                DOTweenType.DOMoveZ => UseFromValue
                    ? ((Transform)target).DOMoveZ(FromValue.z, DurationOrSpeed, SpeedBased)
                        .ChangeStartValue(((Transform)target).position)
                    : ((Transform)target).DOMoveZ(ToValue.z, DurationOrSpeed, SpeedBased),

                DOTweenType.DOLocalMove => UseFromValue
                    ? ((Transform)target).DOLocalMove(new Vector3(FromValue.x, FromValue.y, FromValue.z),
                            DurationOrSpeed,
                            SpeedBased)
                        .ChangeStartValue(((Transform)target).localPosition)
                    : ((Transform)target).DOLocalMove(new Vector3(ToValue.x, ToValue.y, ToValue.z), DurationOrSpeed,
                        SpeedBased),

                DOTweenType.DOLocalMoveX => UseFromValue
                    ? ((Transform)target).DOLocalMoveX(FromValue.x, DurationOrSpeed, SpeedBased)
                        .ChangeStartValue(((Transform)target).localPosition)
                    : ((Transform)target).DOLocalMoveX(ToValue.x, DurationOrSpeed, SpeedBased),

                DOTweenType.DOLocalMoveY => UseFromValue
                    ? ((Transform)target).DOLocalMoveY(FromValue.y, DurationOrSpeed, SpeedBased)
                        .ChangeStartValue(((Transform)target).localPosition)
                    : ((Transform)target).DOLocalMoveY(ToValue.y, DurationOrSpeed, SpeedBased),

                DOTweenType.DOLocalMoveZ => UseFromValue
                    ? ((Transform)target).DOLocalMoveZ(FromValue.z, DurationOrSpeed, SpeedBased)
                        .ChangeStartValue(((Transform)target).localPosition)
                    : ((Transform)target).DOLocalMoveZ(ToValue.z, DurationOrSpeed, SpeedBased),

                DOTweenType.DOScale => UseFromValue
                    ? ((Transform)target).DOScale(new Vector3(FromValue.x, FromValue.y, FromValue.z), DurationOrSpeed)
                        .ChangeStartValue(((Transform)target).localScale)
                    : ((Transform)target).DOScale(new Vector3(ToValue.x, ToValue.y, ToValue.z), DurationOrSpeed),

                DOTweenType.DOScaleX => UseFromValue
                    ? ((Transform)target).DOScaleX(FromValue.x, DurationOrSpeed)
                        .ChangeStartValue(((Transform)target).localScale)
                    : ((Transform)target).DOScaleX(ToValue.x, DurationOrSpeed),

                DOTweenType.DOScaleY => UseFromValue
                    ? ((Transform)target).DOScaleY(FromValue.y, DurationOrSpeed)
                        .ChangeStartValue(((Transform)target).localScale)
                    : ((Transform)target).DOScaleY(ToValue.y, DurationOrSpeed),

                DOTweenType.DOScaleZ => UseFromValue
                    ? ((Transform)target).DOScaleZ(FromValue.z, DurationOrSpeed)
                        .ChangeStartValue(((Transform)target).localScale)
                    : ((Transform)target).DOScaleZ(ToValue.z, DurationOrSpeed),

                //存在FromValue取差值不正确的情况，所以FromValue移除，但留着UI的代码
                DOTweenType.DOLocalRotate => ((Transform)target).DOLocalRotate(
                    new Vector3(ToValue.x, ToValue.y, ToValue.z),
                    DurationOrSpeed,
                    RotateMode.FastBeyond360),
                
                DOTweenType.DORotate => ((Transform)target).DORotate(
                    new Vector3(ToValue.x, ToValue.y, ToValue.z),
                    DurationOrSpeed,
                    RotateMode.FastBeyond360),
                
                DOTweenType.DOAnchorPos => UseFromValue
                    ? ((RectTransform)target).DOAnchorPos(new Vector2(FromValue.x, FromValue.y), DurationOrSpeed,
                            SpeedBased)
                        .ChangeStartValue(((RectTransform)target).anchoredPosition)
                    : ((RectTransform)target).DOAnchorPos(new Vector2(ToValue.x, ToValue.y), DurationOrSpeed,
                        SpeedBased),

                DOTweenType.DOAnchorPosX => UseFromValue
                    ? ((RectTransform)target).DOAnchorPosX(FromValue.x, DurationOrSpeed)
                        .ChangeStartValue(((RectTransform)target).anchoredPosition)
                    : ((RectTransform)target).DOAnchorPosX(ToValue.x, DurationOrSpeed),

                DOTweenType.DOAnchorPosY => UseFromValue
                    ? ((RectTransform)target).DOAnchorPosY(FromValue.y, DurationOrSpeed)
                        .ChangeStartValue(((RectTransform)target).anchoredPosition)
                    : ((RectTransform)target).DOAnchorPosY(ToValue.y, DurationOrSpeed),

                DOTweenType.DOAnchorPosZ => UseFromValue
                    ? ((RectTransform)target).DOAnchorPosZ(FromValue.z, DurationOrSpeed)
                        .ChangeStartValue(((RectTransform)target).anchoredPosition3D)
                    : ((RectTransform)target).DOAnchorPosZ(ToValue.z, DurationOrSpeed),

                DOTweenType.DOAnchorPos3D => UseFromValue
                    ? ((RectTransform)target).DOAnchorPos3D(new Vector3(FromValue.x, FromValue.y, FromValue.z),
                            DurationOrSpeed,
                            SpeedBased)
                        .ChangeStartValue(((RectTransform)target).anchoredPosition3D)
                    : ((RectTransform)target).DOAnchorPos3D(new Vector3(ToValue.x, ToValue.y, ToValue.z),
                        DurationOrSpeed,
                        SpeedBased),

                DOTweenType.DOColor => ((Graphic)target).DOColor(
                    new Color(ToValue.x / 255f, ToValue.y / 255f, ToValue.z / 255f, ToValue.w / 255f),
                    DurationOrSpeed),

                DOTweenType.DOFade => UseFromValue
                    ? ((Graphic)target).DOFade(FromValue.x / 255f, DurationOrSpeed)
                        .ChangeStartValue(((Graphic)target).color)
                    : ((Graphic)target).DOFade(ToValue.x / 255f, DurationOrSpeed),

                DOTweenType.DOCanvasGroupFade => UseFromValue
                    ? ((CanvasGroup)target).DOFade(FromValue.x / 255f, DurationOrSpeed)
                        .ChangeStartValue(((CanvasGroup)target).alpha)
                    : ((CanvasGroup)target).DOFade(ToValue.x / 255f, DurationOrSpeed),

                DOTweenType.DOFillAmount => UseFromValue
                    ? ((Image)target).DOFillAmount(FromValue.x / 255f, DurationOrSpeed)
                        .ChangeStartValue(((Image)target).fillAmount)
                    : ((Image)target).DOFillAmount(ToValue.x / 255f, DurationOrSpeed),

                DOTweenType.DOFlexibleSize => UseFromValue
                    ? ((LayoutElement)target).DOFlexibleSize(new Vector2(FromValue.x, FromValue.y), DurationOrSpeed)
                        .ChangeStartValue(
                            new Vector2(((LayoutElement)target).flexibleWidth, ((LayoutElement)target).flexibleHeight))
                    : ((LayoutElement)target).DOFlexibleSize(new Vector2(ToValue.x, ToValue.y), DurationOrSpeed),

                DOTweenType.DOMinSize => UseFromValue
                    ? ((LayoutElement)target).DOMinSize(new Vector2(FromValue.x, FromValue.y), DurationOrSpeed)
                        .ChangeStartValue(new Vector2(((LayoutElement)target).minWidth,
                            ((LayoutElement)target).minHeight))
                    : ((LayoutElement)target).DOMinSize(new Vector2(ToValue.x, ToValue.y), DurationOrSpeed),

                DOTweenType.DOPreferredSize => UseFromValue
                    ? ((LayoutElement)target).DOPreferredSize(new Vector2(FromValue.x, FromValue.y), DurationOrSpeed)
                        .ChangeStartValue(new Vector2(((LayoutElement)target).preferredWidth,
                            ((LayoutElement)target).preferredHeight))
                    : ((LayoutElement)target).DOPreferredSize(new Vector2(ToValue.x, ToValue.y), DurationOrSpeed),

                DOTweenType.DOSizeDelta => UseFromValue
                    ? ((RectTransform)target).DOSizeDelta(new Vector2(FromValue.x, FromValue.y), DurationOrSpeed)
                        .ChangeStartValue(((RectTransform)target).sizeDelta)
                    : ((RectTransform)target).DOSizeDelta(new Vector2(ToValue.x, ToValue.y), DurationOrSpeed),

                DOTweenType.DOValue => UseFromValue
                    ? DOTween.To(() => FromValue, value =>
                    {
                        // DOValue tweens a Vector4 and writes it through Unity's Vector4-to-Color
                        // conversion without scaling, so unlike DOColor its values are on the 0–1
                        // scale. With UseFromValue it runs from FromValue to ToValue. On a target
                        // that is not a Graphic the tween runs but changes nothing.
                        if (target is Graphic graphic)
                            graphic.color = value;
                    }, ToValue, DurationOrSpeed)
                    : DOTween.To(() => target is Graphic graphic ? (Vector4)graphic.color : ToValue, value =>
                    {
                        // Without UseFromValue, a Graphic goes from its current colour to ToValue.
                        if (target is Graphic graphic)
                            graphic.color = value;
                    }, ToValue, DurationOrSpeed),

                DOTweenType.DORawImageUVX => UseFromValue
                    ? ((RawImage)target).DORawImageUVX(FromValue.x, DurationOrSpeed)
                        .ChangeStartValue(((RawImage)target).uvRect)
                    : ((RawImage)target).DORawImageUVX(ToValue.x, DurationOrSpeed),

                DOTweenType.DORawImageUVY => UseFromValue
                    ? ((RawImage)target).DORawImageUVY(FromValue.y, DurationOrSpeed)
                        .ChangeStartValue(((RawImage)target).uvRect)
                    : ((RawImage)target).DORawImageUVY(ToValue.y, DurationOrSpeed),

                _ => null
            } switch
            {
                { } tween =>
                    (CustomEase ? tween.SetEase(EaseCurve) : tween.SetEase(Ease))
                        .SetDelay(reverse ? InsertStart + Delay :  Delay) //SetDelay和Insert不能混用，它会覆盖Insert的顺序入队机制
                        .SetUpdate(UpdateType)
                        .SetLoops(Loops, LoopType)
                        .SetAutoKill()
                        .SetRecyclable() //启用可回收性：激活此选项后，补间完成或销毁后将被回收
                        .SetTarget(target)
                        .SetLink(target.gameObject, LinkBehaviour.KillOnDisable)
                        .Pause(),

                _ => null
            };
        }

        /// <summary>
        /// Gives the shorter distance in degrees between the x angles of two Euler rotations; y and
        /// z are ignored. Example: 350 and 10 give a delta of 340, which is at least 180, so the
        /// result is 360 − 340 = 20. Inputs more than 360 apart come out negative: 0 and 400 give
        /// −40.
        /// </summary>
        public static float GetEulerAnglesAngle(Vector3 euler1, Vector3 euler2)
        {
            var delta = Mathf.Abs(euler1.x - euler2.x);

            return delta >= 180 ? 360 - delta :  delta;
        }
    }

    /// <summary>
    /// Steps in the order they are added to the sequence. A null entry, or a step whose kind yields
    /// no tween, is skipped.
    /// </summary>
    [SerializeField, HideInInspector] private SequenceAnimation[] m_Sequence;
    /// <summary>
    /// When set, InitTween plays the sequence as soon as it is built, but only if the component
    /// itself is enabled.
    /// </summary>
    [SerializeField] private bool m_PlayOnAwake;
    /// <summary>
    /// m_Delay through m_OnComplete apply to the whole sequence and are set only after every step
    /// is inside it. m_IgnoreTimeScale is passed to SetUpdate together with m_UpdateType.
    /// </summary>
    [SerializeField] private float m_Delay;
    [SerializeField] private Ease m_Ease;
    [SerializeField] private int m_Loops;
    [SerializeField] private LoopType m_LoopType;
    [SerializeField] private UpdateType m_UpdateType;
    [SerializeField] private bool m_IgnoreTimeScale;
    /// <summary>
    /// The three UnityEvents are invoked from the sequence's own callbacks, separately from each
    /// step's events. AddOnPlay and AddOnComplete edit m_OnPlay and m_OnComplete.
    /// </summary>
    [SerializeField] private UnityEvent m_OnPlay;
    [SerializeField] private UnityEvent m_OnUpdate;
    [SerializeField] private UnityEvent m_OnComplete;

    /// <summary>
    /// The one sequence every public method acts on. It is built with auto-kill off, so completing
    /// it does not kill it and Play can start it again. Its link to this GameObject kills it when
    /// the object is destroyed.
    /// </summary>
    private Tween m_Tween;
    /// <summary>
    /// IsActive is checked first, so a killed or never-built sequence reads as not playing. A
    /// paused or finished sequence also reads false.
    /// </summary>
    public bool IsPlaying => m_Tween.IsActive() && m_Tween.IsPlaying();

    private void Awake()
    {
        InitTween();
    }

    /// <summary>
    /// Awake runs before the first OnEnable, so a rebuild here only happens on a later enable after
    /// the sequence was killed, for instance by DOKill. A sequence that OnDisable merely paused is
    /// not rebuilt and stays paused.
    /// </summary>
    private void OnEnable()
    {
        if (!m_Tween.IsActive())
            InitTween();
    }

    /// <summary>
    /// Pauses rather than kills, so enabling the component again resumes nothing by itself; Play or
    /// DOPlay must be called.
    /// </summary>
    private void OnDisable()
    {
        if (m_Tween.IsActive())
            m_Tween.Pause();
    }

    /// <summary>
    /// Awake also runs when only the component is disabled. The enabled check then leaves the new
    /// sequence paused even with m_PlayOnAwake set.
    /// </summary>
    private void InitTween()
    {
        m_Tween = CreateTween();
        if (m_PlayOnAwake && enabled)
            Play();
        else
            m_Tween.Pause();
    }

    /// <summary>
    /// The empty Sequence is created first, so a null m_Sequence still yields a valid sequence that
    /// carries the global settings and callbacks. Each step's events are attached before the step
    /// is placed.
    /// </summary>
    private Tween CreateTween(bool reverse = false)
    {
        var sequence = DOTween.Sequence();

        if (m_Sequence != null)
        {
            foreach (var animation in m_Sequence)
            {
                if (animation == null)
                    continue;

                var tween = animation.CreateTween(reverse);
                if (tween == null)
                    continue;

                // Each foreach iteration has its own animation variable, so each lambda fires the
                // events of its own step.
                tween.OnPlay(() => animation.OnPlay?.Invoke())
                    .OnUpdate(() => animation.OnUpdate?.Invoke())
                    .OnComplete(() => animation.OnComplete?.Invoke());

                // Join starts the tween alongside the last one added to the sequence. An AddType
                // outside the three cases leaves the tween out of the sequence, still paused.
                switch (animation.AddType)
                {
                    case AddType.Append:
                        sequence.Append(tween);
                        break;
                    case AddType.Join:
                        sequence.Join(tween);
                        break;
                    // Insert places the step at an absolute time regardless of earlier steps. In
                    // forward play an InsertStart of 1.5 starts it 1.5 seconds into the sequence,
                    // even if it overlaps appended steps.
                    case AddType.Insert:
                        //反向时InsertStart已经计入延迟
                        sequence.Insert(reverse ? 0 : animation.InsertStart, tween);
                        break;
                }
            }
        }

        sequence.SetDelay(m_Delay)
            .SetEase(m_Ease)
            .SetLoops(m_Loops, m_LoopType)
            .SetUpdate(m_UpdateType, m_IgnoreTimeScale)
            .SetAutoKill(false)
            .SetLink(gameObject)
            .OnPlay(() => m_OnPlay?.Invoke())
            .OnUpdate(() => m_OnUpdate?.Invoke())
            .OnComplete(() => m_OnComplete?.Invoke());

        return sequence;
    }

    /// <summary>
    /// 从开始播放
    /// </summary>
    public void Play()
    {
        // Restart rewinds to the beginning and plays again, including the sequence delay. It acts
        // on a finished sequence because auto-kill is off.
        m_Tween.Restart();
    }

    /// <summary>
    /// 从结束状态反向播放
    /// </summary>
    public void PlayReverse()
    {
        // Activating the object first runs OnEnable when the object was inactive, so a killed
        // sequence is rebuilt before it is used here.
        gameObject.SetActive(true);

        //叠加播放最后的状态，达到无延迟的效果
        m_Tween.Complete();

        m_Tween.PlayBackwards();
    }

    /// <summary>
    /// Resumes from wherever the sequence stands instead of restarting. The same tween is returned
    /// so callers can chain DOTween calls on it.
    /// </summary>
    public Tween DOPlay()
    {
        return m_Tween.Play();
    }

    /// <summary>
    /// DOTween's Rewind moves to the start and leaves the sequence paused.
    /// </summary>
    public Tween DORewind()
    {
        m_Tween.Rewind();
        return m_Tween;
    }

    /// <summary>
    /// 直接跳到补间的结束状态
    /// </summary>
    /// <param name="withCallback">如果为真，它也会触发补间的完成回调（如果有）</param>
    public void DOComplete(bool withCallback = false)
    {
        m_Tween.Complete(withCallback);
    }

    /// <summary>
    /// 关闭补间动画
    /// </summary>
    public void DOKill()
    {
        // After Kill, m_Tween stays assigned but dead, and every other method acts on nothing. It
        // is rebuilt only when the component is disabled and enabled again and OnEnable finds it
        // inactive.
        m_Tween.Kill();
    }

    /// <summary>
    /// The listener is the delegate action.Invoke. RemoveOnPlay builds an equal delegate from the
    /// same Action instance, so removal works only when the caller passes that same object again.
    /// </summary>
    public void AddOnPlay(Action action)
    {
        if (action == null)
            return;
        m_OnPlay.AddListener(action.Invoke);
    }

    public void RemoveOnPlay(Action action)
    {
        if (action == null)
            return;
        m_OnPlay.RemoveListener(action.Invoke);
    }

    /// <summary>
    /// RemoveAllListeners removes only listeners added from code; listeners set in the inspector
    /// stay.
    /// </summary>
    public void ClearOnPlay()
    {
        m_OnPlay?.RemoveAllListeners();
    }

    /// <summary>
    /// The same pairing rule applies: RemoveOnComplete must get the Action instance that was added.
    /// </summary>
    public void AddOnComplete(Action action)
    {
        if (action == null)
            return;
        m_OnComplete.AddListener(action.Invoke);
    }

    public void RemoveOnComplete(Action action)
    {
        if (action == null)
            return;
        m_OnComplete.RemoveListener(action.Invoke);
    }

    public void ClearOnComplete()
    {
        m_OnComplete?.RemoveAllListeners();
    }
}
