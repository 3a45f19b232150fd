/*
 * Holds two pieces of the home-page income display. InComeItem wraps a popup object with a canvas
 * group and value and type texts, and plays a fade-in, hold and fade-out on it. InComeItemCache is
 * a plain record of an amount, its income type and a multiple flag.
 */
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace Peldatia.Game
{
    public class InComeItem
    {
        public GameObject root;
        public Image bg;
        public CanvasGroup group;
        public TextMeshProUGUI inComeValue;
        public TextMeshProUGUI inComeType;

        /// <summary>
        /// Starts false whatever the object's real state is, so a first IsActive = false skips
        /// SetActivate.
        /// </summary>
        private bool _isActive;

        public InComeItem(GameObject go)
        {
            root = go;
            bg = go.GetComponent<Image>();
            group = go.GetComponent<CanvasGroup>();
            inComeValue = go.FindByType<TextMeshProUGUI>("incomeValue");
            inComeType = go.FindByType<TextMeshProUGUI>("typeValue");
        }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    root.SetActivate(value);
                }
            }
        }

        /// <summary>
        /// Runs 3.5 s in all: 0.5 s fade in, 2.5 s hold, 0.5 s fade out, then hides; alpha is reset
        /// to 0 first so every replay starts transparent. Each call builds its own sequence, and an
        /// earlier one still running keeps fading and hides the item when it completes.
        /// </summary>
        public void OnShowInComeItem()
        {
            IsActive = true;

            group.alpha = 0;
            Sequence seq = DOTween.Sequence();
            seq.Append(group.DOFade(1, 0.5f));
            seq.AppendInterval(2.5f);
            seq.Append(group.DOFade(0, 0.5f));

            seq.OnComplete(() =>
            {
                IsActive = false;
            });
            seq.SetAutoKill(true);
            seq.Play();
        }
    }
    public class InComeItemCache
    {
        public long value;
        public InComeType incomeType;
        public bool multiple;

        public InComeItemCache(long value,InComeType type,bool multiple)
        {
            this.value = value;
            this.incomeType = type;
            this.multiple = multiple;
        }
    }
}
