/*
 * Adds DOTween press feedback to EventAdaptor pointer events and provides slide and value tweens
 * for UI. The press helpers keep their state in closure variables: the pressed flag, plus the
 * scale and colors captured when the handlers are registered. Each call therefore wires one
 * independent set of handlers to one adaptor. The move helpers snap a RectTransform to one end of
 * a path and tween it to the other. TweenH wraps one sequence per instance and kills the previous
 * one before starting another.
 */
using System;
using DG.Tweening;
using Peldatia.FirmWare;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Peldatia.Game
{
    public static class UIHelper
    {
        private static bool _isButtonDown;
        /// <summary>
        /// Default duration in seconds for the four move helpers.
        /// </summary>
        private const  float aniTime=0.5f;
        /// <summary>
        /// The scale is captured once here, so the next release undoes any later outside change to
        /// it. A press shrinks the element to 90% over 0.1 s, e.g. (1,1,1) to (0.9,0.9,0.9).
        /// </summary>
        public static void AddScaleAnimationToUIEventAdaptor(EventAdaptor eventAdaptor)
        {
            bool            isDown = false;
            Vector3 startScale = eventAdaptor.transform.localScale;
            eventAdaptor.onPointerDown += (adaptor, eventData) =>
            {
                if (isDown) return;
                isDown = true;
                // Killing first stops a running shrink or return tween, so two scale tweens never
                // act on the transform at once.
                eventAdaptor.transform.DOKill();
                eventAdaptor.transform.DOScale(startScale * 0.9f, 0.1f).SetAutoKill();
            };
            eventAdaptor.onPointerUp += (adaptor, eventData) =>
            {
                if (!isDown) return;
                eventAdaptor.transform.DOKill();
                // isDown clears only when the return finishes, so a press that arrives during
                // those 0.1 s is ignored.
                eventAdaptor.transform.DOScale(startScale, 0.1f).OnComplete(() => isDown = false).SetAutoKill();
            };
            // Leaving while pressed restores the scale just as a release does; if an up follows
            // within 0.1 s, the return tween simply restarts.
            eventAdaptor.onPointerExit += (adaptor, eventData) =>
            {
                if (!isDown) return;
                eventAdaptor.transform.DOKill();
                eventAdaptor.transform.DOScale(startScale, 0.1f).OnComplete(() => isDown = false).SetAutoKill();
            };
        }
        
        
        public static void AddClickScaleAnimationToUIEventAdaptor(EventAdaptor eventAdaptor)
        {
            eventAdaptor.onPointerClick += (adaptor, eventData) =>
            {
                eventAdaptor.transform.DOKill();
                // The target is an absolute uniform 1.2, not relative to the current scale, and
                // this method never scales it back.
                eventAdaptor.transform.DOScale(Vector3.one*1.2f, 0.1f).SetAutoKill();
            };
        }
        
        
        /// <summary>
        /// Extension form of the press effect that also darkens every Image found at registration.
        /// Images added later are left alone, and colors are restored to the values captured here.
        /// </summary>
        public static void AddScaleAniAndImageAni2UIEventAdaptor(this EventAdaptor eventAdaptor, bool doScale = true)
        {
            bool isDown = false;
            Vector3 startScale = eventAdaptor.transform.localScale;
            Image[] images = eventAdaptor.GetComponentsInChildren<Image>();
            
            int imageCount = images.Length;
            Color[] colors = new Color[imageCount];
            for (int i = 0; i < imageCount; i++)
            {
                colors[i] = images[i].color;
            }
            
            float scaleDuration = 0.1f;
            float colorDuration = 0.1f;
            // Color multiplication works per channel, so RGB drops to 70% and alpha is kept, e.g.
            // white (1,1,1,1) becomes (0.7,0.7,0.7,1).
            Color darkenedColor = new Color(0.7f, 0.7f, 0.7f, 1);

            eventAdaptor.onPointerDown += (adaptor, eventData) =>
            {
                if (!isDown)
                {
                    isDown = true;
                    eventAdaptor.transform.DOKill();
                    
                    if (doScale)
                    {
                        eventAdaptor.transform.DOScale(startScale * 0.9f, scaleDuration).SetAutoKill();
                    }

                    for (int i = 0; i < imageCount; i++)
                    {
                        var image = images[i];
                        image.DOKill();
                        image.DOColor(darkenedColor * colors[i], colorDuration);
                    }
                }
            };

            eventAdaptor.onPointerUp += (adaptor, eventData) =>
            {
                if (isDown)
                {
                    eventAdaptor.transform.DOKill();
                    // This runs even when doScale is false; the tween then goes to the unchanged
                    // scale and serves only to clear isDown after 0.1 s.
                    eventAdaptor.transform.DOScale(startScale, scaleDuration).OnComplete(() => isDown = false).SetAutoKill();

                    for (int i = 0; i < imageCount; i++)
                    {
                        var image = images[i];
                        image.DOKill();
                        image.DOColor(colors[i], colorDuration);
                    }
                }
            };

            eventAdaptor.onPointerExit += (adaptor, eventData) =>
            {
                if (isDown)
                {
                    eventAdaptor.transform.DOKill();
                    eventAdaptor.transform.DOScale(startScale, scaleDuration).OnComplete(() => isDown = false).SetAutoKill();

                    for (int i = 0; i < imageCount; i++)
                    {
                        var image = images[i];
                        image.DOKill();
                        image.DOColor(colors[i], colorDuration);
                    }
                }
            };
        }
        
        public static void DoRectXMove(RectTransform rect,Vector3 cachePos,float xDis ,Action callback = null,float time=aniTime)
        {
            // Snaps the rect xDis away from its current spot, then slides it to cachePos. For
            // example, at (0,0) with xDis 300 it jumps to (300,0) and moves to cachePos.
            Vector3 targetPos = rect.localPosition;
            targetPos.x +=xDis;
            rect.localPosition = targetPos;
            rect.DOLocalMove(cachePos, time).OnComplete((() =>
            {
                callback?.Invoke();
            }));
        }
        
        public static void DoRectYMove(RectTransform rect,Vector3 cachePos,float yDis ,Action callback = null,float time=aniTime)
        {
            Vector3 targetPos = rect.localPosition;
            targetPos.y +=yDis;
            rect.localPosition = targetPos;
            rect.DOLocalMove(cachePos, time).OnComplete((() =>
            {
                callback?.Invoke();
            }));
        }
        
        public static void DobackXMove(RectTransform rect, Vector3 cachePos, float xDis, Action callback = null,float time=aniTime)
        {
            // The reverse move: snaps to cachePos, then slides out to cachePos plus xDis and calls
            // callback on arrival.
            rect.localPosition = cachePos;
            Vector3 targetPos = rect.localPosition;
            targetPos.x +=xDis;
            rect.DOLocalMove(targetPos, time).OnComplete((() =>
            {
                callback?.Invoke();
            }));
        }
        
        public static void DobackYMove(RectTransform rect,Vector3 cachePos,float yDis,Action callback = null,float time=aniTime)
        {
            rect.localPosition = cachePos;
            Vector3 targetPos = rect.localPosition;
            targetPos.y +=yDis;
            rect.DOLocalMove(targetPos, time).OnComplete((() =>
            {
                callback?.Invoke();
            }));
        }
    }

    public class TweenH
    {
        Sequence seq;

        public void Start(DG.Tweening.Core.DOSetter<float> setter, float startv, float endv, float duration = 0.4f, Action cb = null)
        {
            Reset();
            seq = DOTween.Sequence();
            // Auto-kill is off, so the sequence stays alive after it finishes until the next Start
            // or Reset kills it.
            seq.SetAutoKill(false);
            seq.Append(DOTween.To(setter, startv, endv, duration)).OnComplete(() => cb?.Invoke());
        }
        
        public void StartText(Text text, float endv, float duration = 0.4f, Action cb = null, string endTxt = "")
        {
            // The start value is parsed from the current text. If endTxt appears after index 0, it
            // is cut off first, and any parse failure leaves the start at 0. For example, "120
            // pts" with endTxt " pts" starts at 120.
            int startv = 0;
            try
            {
                string tt = text.text;
                if (!string.IsNullOrEmpty(endTxt))
                {
                    int index = tt.IndexOf(endTxt);
                    if (index > 0)
                    {
                        tt = tt.Substring(0, index);
                    }
                }
                startv = int.Parse(tt);
            }
            catch { }
            Start(value =>
            {
                // Flooring shows whole numbers only, each followed by endTxt.
                var result = System.Math.Floor(value);
                text.text = result + endTxt;
            }, startv, endv, duration, cb);   
        }
        
        public void StartImage(Image img, float endv, float duration = 0.4f)
        {
            // Starts from the current fill, so a call made mid-run continues from where the killed
            // run stopped.
            var startv = img.fillAmount;
            Start(value =>
            {
                img.fillAmount = value;
            }, startv, endv, duration);   
        }
        
        public void StartAlpha(GameObject go, float endv, float duration = 0.4f, float startAlpha = -1, Action cb = null)
        {
            var cg = go.GetComponent<CanvasGroup>();
            if (cg == null)
            {
                cg = go.AddComponent<CanvasGroup>();
            }
            // A negative startAlpha, such as the default -1, keeps the current alpha as the start.
            if (startAlpha >= 0)
            {
                cg.alpha = startAlpha;
            }
            var startv = cg.alpha;
            Start(value =>
            {
                cg.alpha = value;
            }, startv, endv, duration, cb);  
        }

        public void Reset()
        {
            // Does nothing when no sequence exists. Start calls it, so each instance runs at most
            // one tween at a time.
            if (seq != null)
            {
                seq.Kill();
                seq = null;
            }
        }
    }
}
