/*
 * Runs one guide speech bubble. BindCompoment caches the child widgets under a root object and
 * resets the line index, then InitCompoment takes a tGuideLogic row and, unless its bubble type is
 * None, shows the first line. A coroutine on CoroutineManager reveals each line character by
 * character, with optional voice audio and a role portrait loaded asynchronously. _bubbleIndex is
 * the shared cursor: it moves forward only when a reveal finishes or SkipOneTMPTween cuts it
 * short, and PlayNext and IsAllTextFinish compare it with the number of text ids. Free stops the
 * coroutine and audio and destroys the root.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Peldatia.Base;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.Game
{
    //这里是一段对话 里面会有多个文本
    //而且有个现象这个引导要设置倒有几段对话
    //比如说 [1, 2, 3] 对话1 [1]文本      对话2[1]文本
    public class GuideBubble
    {
        public GameObject GameObject { get; private set; }
        protected RectTransform BubbleTextBg { get; set; }
        protected LanguageText BubbleText { get; set; }
        protected RawImage RoleIcon { get; set; }
        protected Image RoleIconImage { get; set; }
        protected GameObject NameBg { get; set; }
        protected GameObject Arrow { get; set; }
        protected LanguageText RoleNameText { get; set; }
        protected string BubbleTextString { get; set; }

        private tGuideLogic _guideLogic;

        public Coroutine TextTween { get; private set; }
        /// <summary>
        /// Index into the per-line arrays bubbleTextLanId, playAudio, bubbleRoleId and
        /// longBubbleType. All four are read at this same index, so they must line up line for
        /// line.
        /// </summary>
        private int _bubbleIndex;
        private bool _haveText;

        /// <summary>
        /// Handle of the current line's voice clip, where 0 means none has been started.
        /// </summary>
        private ulong _audioId;

        /// <summary>
        /// Must run before InitCompoment. It fills the widget references that InitCompoment and
        /// ShowText use, and it is the only place the line index goes back to 0.
        /// </summary>
        public void BindCompoment(GameObject root)
        {
            _bubbleIndex = 0;
            GameObject = root;
            BubbleTextBg = root.GetComponent<RectTransform>();
            BubbleText = root.FindByType<LanguageText>("BubbleText");
            RoleIcon = root.FindByType<RawImage>("RoleIcon");
            RoleIconImage = root.FindByType<Image>("RoleIconImage");
            NameBg = root.FindByPath("NameBg");
            RoleNameText = NameBg.FindByType<LanguageText>("RoleNameText");
            Arrow = root.FindByPath("Arrow");
        }

        public void InitCompoment(tGuideLogic CurLogicData)
        {
            // Bottom-center anchors. ForceSetPos later switches them to the center.
            BubbleTextBg.anchorMin = new Vector2(0.5f, 0);
            BubbleTextBg.anchorMax = new Vector2(0.5f, 0);

            _guideLogic = CurLogicData;
            _haveText = false;
            // A null or empty text-id array leaves _haveText false, so ShowText reveals nothing
            // and IsAllTextFinish reports done immediately.
            if (_guideLogic.bubbleTextLanId != null && _guideLogic.bubbleTextLanId.Length != 0)
            {
                _haveText = true;
            }

            if (CurLogicData.bubbleType != GuideBubbleType.None)
            {
                BubbleTextBg.gameObject.SetActivate(true);
                ShowText();
            }
            else
            {
                BubbleTextBg.gameObject.SetActivate(false);
            }

            RoleIcon.gameObject.SetActivate(true);
            RoleIconImage.gameObject.SetActivate(false);
        }


        public void ForceSetPos(Vector2 pos)
        {
            BubbleTextBg.anchorMin = new Vector2(0.5f, 0.5f);
            BubbleTextBg.anchorMax = new Vector2(0.5f, 0.5f);
            // With center anchors, pos is relative to the parent's center and the bubble sits 80
            // units higher. For example, (100, -50) becomes (100, 30).
            BubbleTextBg.anchoredPosition = pos + new Vector2(0, 80);
        }

        protected void ShowText()
        {
            BubbleText.text = string.Empty;
            if (_haveText)
            {
                BubbleTextString = _guideLogic.bubbleTextLanId[_bubbleIndex].ToWords();
                // ShowText doesn't advance the index. PlayTMP advances it when the reveal ends.
                TextTween = SingletonBehaviour<CoroutineManager>.Instance.StartCoroutine(PlayTMP(BubbleText,
                    _guideLogic.bubbleTextDelay, _guideLogic.bubbleTextSpeed));

                // Stops the previous line's voice first so two clips never overlap.
                if (_audioId != 0)
                {
                    if (AudioManager.SoundIsPlaying(_audioId))
                    {
                        AudioManager.Stop(_audioId);
                    }

                    _audioId = 0;
                }

                if (_guideLogic.playAudio.Length != 0)
                {
                    // An id of 0 at this index means the line has no voice clip.
                    uint id = (uint) _guideLogic.playAudio[_bubbleIndex];
                    if (id != 0)
                    {
                        string path = Table<tAudioRes>.FindItemByID(id).path;
                        _audioId = AudioManager.PlaySound(path, AudioChannel.Guide, 1);
                    }
                }
            }



            // The portrait is hidden only for the first line. Later lines keep showing the
            // previous portrait until the new texture loads. A step without a role shows none.
            if (_bubbleIndex == 0)
            {
                RoleIcon.enabled = false;
            }
            if (_guideLogic.bubbleRoleId != null && _guideLogic.bubbleRoleId.Length != 0)
            {
                tRole curRole = tRole.GetRoleConfig(_guideLogic.bubbleRoleId[_bubbleIndex]);
                var IconPath = curRole.icon;
                LoaderMgr.LoadAsync(IconPath, LoadingSetting.Instance.GetLoadUi, LoaderMgr.Channel.UI,
                    LoaderMgr.Priority.UI, true,
                    (x, o) =>
                    {
                        RoleIcon.texture = o as Texture2D;
                        RoleIcon.enabled = true;
                    });
                NameBg.SetActivate(true);
                RoleNameText.text = curRole.name.ToWords();
            }


            // Each long-bubble entry names a child called "Info{n}". The current one is shown and
            // the previous line's one is hidden, so with [2, 5] at index 1, Info5 appears and
            // Info2 is hidden.
            if (_guideLogic.bubbleType == GuideBubbleType.LongText && _guideLogic.longBubbleType != null)
            {
                GameObject.transform.Find($"Info{_guideLogic.longBubbleType[_bubbleIndex]}").gameObject
                    .SetActivate(true);
                if (_bubbleIndex - 1 >= 0)
                {
                    GameObject.transform.Find($"Info{_guideLogic.longBubbleType[_bubbleIndex - 1]}").gameObject
                        .SetActivate(false);
                }
            }
        }


        private IEnumerator PlayTMP(LanguageText textComponent, float delay, float speed)
        {
            BubbleText.text = BubbleTextString;
            // Forces a mesh rebuild so textInfo.characterCount reflects the new string before it
            // is read.
            BubbleText.ForceMeshUpdate(true, true);
            var maxCount = BubbleText.textInfo.characterCount;
            textComponent.maxVisibleCharacters = 0;
            yield return new WaitForSeconds(delay);
            // Reveals one more character every speed seconds after the delay. For example, 12
            // characters with delay 0.5 and speed 0.05 take about 0.5 + 12 × 0.05 = 1.1 s.
            for (var curCount = 1; curCount <= maxCount; curCount++)
            {
                textComponent.maxVisibleCharacters = curCount;
                yield return new WaitForSeconds(speed);
            }

            // Clearing TextTween makes BubbleTweening report false. The index then points at the
            // next line.
            TextTween = null;
            _bubbleIndex++;
        }

        /// <summary>
        /// Does nothing if no reveal is running. Otherwise it shows the whole line at once and
        /// advances the index exactly as a finished reveal would.
        /// </summary>
        public void SkipOneTMPTween()
        {
            if (TextTween is not null)
            {
                SingletonBehaviour<CoroutineManager>.Instance.StopCoroutine(TextTween);
                TextTween = null;
                BubbleText.maxVisibleCharacters = BubbleText.textInfo.characterCount;
                _bubbleIndex++;
            }
        }

        /// <summary>
        /// Shows the line at the current index only while lines remain. With three ids and the
        /// index at 3, it does nothing.
        /// </summary>
        public void PlayNext()
        {
            if (_haveText && _bubbleIndex < _guideLogic.bubbleTextLanId.Length)
            {
                ShowText();
            }
        }

        /// <summary>
        /// True when there is no text or the index has passed the last line. For example, three ids
        /// are done once three reveals have ended or been skipped.
        /// </summary>
        public bool IsAllTextFinish()
        {
            if (!_haveText)
            {
                return true;
            }

            if (_bubbleIndex < _guideLogic.bubbleTextLanId.Length)
            {
                return false;
            }

            return true;
        }

        public bool BubbleTweening()
        {
            if (TextTween is not null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Releases what the bubble holds. The root object is destroyed here, so reusing the bubble
        /// needs BindCompoment with a new root.
        /// </summary>
        public void Free()
        {
            RoleIconImage.sprite = null;
            RoleIcon.texture = null;

            if (TextTween is not null)
            {
                SingletonBehaviour<CoroutineManager>.Instance.StopCoroutine(TextTween);
                TextTween = null;
            }

            BubbleText.lang = 0;
            LoaderMgr.DestorySync(GameObject, 0);
            
            if (_audioId != 0)
            {
                if (AudioManager.SoundIsPlaying(_audioId))
                {
                    AudioManager.Stop(_audioId);
                }
                _audioId = 0;
            }
        }
    }
}
