/*
 * Drives floating tip widgets frame by frame; each Update advances a tip until NeedHide turns
 * true. TipItem fades in while moving to y 0, holds, then drifts up by moveY while fading out.
 * EarnTipItem pops a number in at a world position, follows that point on screen, then fades and
 * shrinks it with tweens. SpecificTip only counts down three seconds. TipItem takes its timings
 * from GameKits, and the other two use fixed fields.
 */
using DG.Tweening;
using Peldatia.Framework;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Peldatia.Game
{
    public class TipItem
    {
        /// <summary>
        /// A new item starts in ToShow, because that is the default value of the state field.
        /// </summary>
        public enum State : int
        {
            ToShow = 0,
            Sustain = 1,
            ToHide = 2,
            Hide = 3
        }

        public Image Bg { get; set; }
        public LanguageText Content { get; set; }
        public CanvasGroup Group { get; set; }
        public GameObject Root { get; set; }
        
        public bool NeedHide { get; set; }

        RectTransform rootRect;

        TipParam param;
        float time = 0;
        float rate = 0.0f;
        float nrate = 0.0f;
        public State state;
        float toShowTime = 1f;
        float toSustainTime = 1f;
        /// <summary>
        /// Upward distance, in local units, of the hide move.
        /// </summary>
        float moveY = 200;

        Vector2 rootSize = Vector2.one;

        public virtual void Init(GameObject root, TipParam param)
        {
            Root = root;
            this.param = param;
            Bg = root.GetComponent<Image>();
            Group = root.GetComponent<CanvasGroup>();
            Content = root.FindByType<LanguageText>("content");
            rootRect = root.GetComponent<RectTransform>();
            // The original size is kept for the spacing in Enforce2Move.
            rootSize = rootRect.sizeDelta;
            SetAlpha(param.Alpha);
            SetContent(param.Content);
            NeedHide = false;
            toShowTime = GameKits.ToShow;
            toSustainTime = GameKits.Sustain;
            time = toShowTime;
            if (param.Alpha < 1f)
            {
                // Fade-in step per Update call, sized for 30 calls per second. For example, alpha
                // 0.4 with toShowTime 1 gives 0.6 / 30 = 0.02 per call; a start alpha of 1 leaves
                // the rate at 0.
                rate = (1 - param.Alpha) / (30 * toShowTime);
            }
            root.transform.DOLocalMoveY(0, toShowTime);
            // The fade-out step removes full opacity over 30 * toShowTime calls, e.g. 1/30 per
            // call when toShowTime is 1.
            nrate = (1) / (30 * toShowTime);
		}

        public virtual void Update()
        {
            if (NeedHide) return;
            StateUpdate();
        }

        public virtual void StateUpdate()
        {
            // One countdown serves every state and is reset on each transition.
            time -= Time.deltaTime;
            switch (state)
            {
                case State.ToShow:
                    {
                        var a = Group.alpha + rate;
                        SetAlpha(a);
                        if (time <= 0)
                        {
                            state = State.Sustain;
                            time = toSustainTime;
                            return;
                        }
                        break;
                    }
                case State.Sustain:
                    {
                        if (time <= 0)
                        {
                            state = State.ToHide;
                            // The hide move starts from the current y, so a tip pushed up by
                            // Enforce2Move keeps its offset.
                            var y = Root.transform.localPosition.y + moveY;
                            time = toShowTime;
                            Root.transform.DOLocalMoveY(y, toShowTime);
                            return;
                        }
                        break;
                    }
                case State.ToHide:
                    {
                        var a = Group.alpha - nrate;
                        SetAlpha(a);
                        if (time <= 0)
                        {
                            // Stops the move tween before the tip reports itself hidden.
                            Root.transform.DOKill();
                            state = State.Hide;
                            NeedHide = true;
                        }
                        break;
                    }
            }
        }

        public virtual void Enforce2Hide()
        {
            // Only a sustaining tip can be cut short; its remaining countdown becomes the fade
            // time, and no upward move is started.
            if (state != State.Sustain) return;
            state = State.ToHide;
        }

        public void Enforce2Move()
        {
            if (state != State.Sustain) return;
            Root.transform.DOKill();
            // Pushes the tip up by its own height plus 10, replacing any move in progress; for
            // example, height 80 at y 0 moves to 90.
            float y = Root.transform.localPosition.y + rootSize.y + 10f;
            Root.transform.DOLocalMoveY(y, toShowTime);
        }

        public void SetAlpha(float alpha)
        {
            Group.alpha = alpha;
        }

        public void SetContent(string txt)
        {
            Content.text = txt;
        }
    }

    public class EarnTipItem : TipItem
    {
        /// <summary>
        /// These new fields carry the base names; the overrides below read these values, not the
        /// base ones.
        /// </summary>
        float toShowTime = 0.3f;
        float toSustainTime = 0.2f;
        float toHideTime = 0.3f;
        
        RectTransform _rect;

        CanvasGroup _group;

        TextMeshProUGUI _text;

        RectTransform _textRect;

        Vector3 _worldPosition;

        float time;
        
        /// <summary>
        /// Does not call the base Init, so the base's Bg, Content and Group stay unset, and opacity
        /// is driven through _group instead.
        /// </summary>
        public override void Init(GameObject root, TipParam param)
        {
            Root = root;
            _rect = root.GetComponent<RectTransform>();
            _group = root.GetComponent<CanvasGroup>();
            _text = root.FindByType<TextMeshProUGUI>("Num");
            _textRect = _text.GetComponent<RectTransform>();
            _text.text = param.Content;
            _worldPosition = param.Position;
            time = toShowTime;
            _group.alpha = 1;
            _textRect.localPosition = Vector3.zero;
            _textRect.localScale = Vector3.zero;
            // The number pops in over toShowTime, from zero scale at the centre to full scale 20
            // units up.
            _textRect.DOLocalMoveY(20, toShowTime);
            _textRect.DOScale(Vector3.one, toShowTime);
        }

        public override void Update()
        {
            // base.Update dispatches to the StateUpdate override below.
            base.Update();
            if (NeedHide) return;
            // Re-projects the stored world position every frame so the tip follows it as the
            // camera moves; the position stays unchanged when the point can't be mapped into the
            // parent rect.
            var screenPoint = Camera.main.WorldToScreenPoint(_worldPosition);
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_rect.parent as RectTransform, screenPoint, Peldatia.FirmWare.UINode.UiCamera, out Vector2 localpos))
            {
                _rect.anchoredPosition = localpos;
            }
        }
        
        /// <summary>
        /// Timers only switch states, while the tweens started here and in Init make every visual
        /// change: 0.3 s show, 0.2 s hold, then 0.3 s fade and shrink.
        /// </summary>
        public override void StateUpdate()
        {
            time -= Time.deltaTime;
            switch (state)
            {
                case State.ToShow:
                {
                    if (time <= 0)
                    {
                        state = State.Sustain;
                        time = toSustainTime;
                    }
                    break;
                }
                case State.Sustain:
                {
                    if (time <= 0)
                    {
                        _group.DOFade(0, toHideTime);
                        _textRect.DOScale(Vector3.zero, toHideTime);
                        state = State.ToHide;
                        time = toHideTime;
                    }
                    break;
                }
                case State.ToHide:
                {
                    if (time <= 0)
                    {
                        // Both tweens are killed before the tip reports itself hidden.
                        _textRect.DOKill();
                        _group.DOKill();
                        state = State.Hide;
                        NeedHide = true;
                    }
                    break;
                }
            }
        }
    }

    public class SpecificTip: TipItem
    {
        float showTime = 3;
        /// <summary>
        /// Sets the label's language key and starts a 3 second countdown; no fade or state machine
        /// is used.
        /// </summary>
        public void Init(GameObject root, uint lang)
        {
            Content = root.transform.Find("label_gesture").GetComponent<LanguageText>();
            Content.lang = lang;
            Root = root;
            showTime = 3;
            NeedHide = false;
        }
        
        public override void Update()
        {
            if (NeedHide ) return;
            showTime -= Time.deltaTime;
            if (showTime <= 0)
            {
                NeedHide = true;
            }
        }

        /// <summary>
        /// Hides at once, whatever the current countdown.
        /// </summary>
        public override void Enforce2Hide()
        {
            NeedHide = true;
        }
    }
}
