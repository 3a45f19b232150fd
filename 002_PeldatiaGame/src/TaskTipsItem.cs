/*
 * Drives one task tip popup. Show looks up the task by id through the player's TaskModel and
 * writes its formatted name. It then plays a sequence that fades in while sliding 77 units down
 * from the local origin, holds, fades out and deactivates the object.
 */
using DG.Tweening;
using Peldatia.Framework;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.Game
{
    /// <summary>
    /// 任务tips item
    /// </summary>
    public class TaskTipsItem
    {
        public GameObject root;
        public RectTransform content;
        public CanvasGroup canvasGroup;
        public TextMeshProUGUI taskName;

        private Sequence _sequence;

        /// <summary>
        /// True from Show until the sequence's completion callback hides the root.
        /// </summary>
        public bool IsShowed => root.activeSelf;

        public TaskTipsItem(GameObject obj)
        {
            root = obj;
            content = root.GetComponent<RectTransform>();
            canvasGroup = root.GetComponent<CanvasGroup>();
            taskName = root.FindByType<TextMeshProUGUI>("TaskName");
        }

        /// <summary>
        /// Runs 1.75 s: 0.75 s fade and slide together via Join, 0.5 s hold, 0.5 s fade out. Alpha
        /// and position are reset first so each show starts from the same state; a previous
        /// _sequence is overwritten, not stopped.
        /// </summary>
        public void Show(uint taskId)
        {
            var name = TaskInfo.FormatTaskName(GamePlayer.GetModel<TaskModel>().GetTaskById(taskId));
            taskName.text = name;

            root.SetActive(true);

            canvasGroup.alpha = 0;
            content.localPosition = Vector3.zero;
            _sequence = DOTween.Sequence();
            _sequence.Append(canvasGroup.DOFade(1, 0.75f));
            _sequence.Join(content.DOLocalMoveY(-77, 0.75f));
            _sequence.AppendInterval(0.5f);
            _sequence.Append(canvasGroup.DOFade(0, 0.5f));
            _sequence.OnComplete(() =>
            {
                root.SetActive(false);
                _sequence = null;
            });
            _sequence.SetAutoKill(true);
            _sequence.Play();
        }
    }
}
