/*
 * Wraps one ad entry's UI object. The constructor takes the background image and button from the
 * root and finds the icon, reward icon, time icon and amount text by child path. Callers then
 * store which push action the entry belongs to, and the game day and hour at which it should
 * disappear, and read them back through PushId and GetHide.
 */
using DG.Tweening;
using Peldatia.FirmWare;
using Peldatia.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace Peldatia.Game
{
    public class AdItem
    {
        public GameObject root;
        public Image rootBg; // 广告根节点image
        public EventAdaptor adBtn; // 广告按钮-可交互
        public Image icon; // 功能图标
        public Image rewardIcon; // 奖励资源图标
        public Image timeIcon; // 奖励时间图标
        public TextMeshProUGUI rewardValue; // 资源/时间 数量

        private uint fromPushId; // 区分不同广告动作
        private long hideDay; // 广告消失的游戏 day数
        private long hideHour; // 广告消失的游戏 hour 数

        public bool IsActive
        {
            // Reads the root's own active flag, so a parent being inactive does not make this
            // false.
            get => root.activeSelf;
            set => root.SetActivate(value);
        }

        public uint PushId => fromPushId;

        public AdItem(GameObject go)
        {
            root = go;
            rootBg = go.GetComponent<Image>();
            adBtn = go.GetComponent<EventAdaptor>();

            icon = go.FindByType<Image>("Icon");
            rewardIcon = go.FindByType<Image>("RewardValue/RewardIcon");
            timeIcon = go.FindByType<Image>("RewardValue/TimeIcon");
            rewardValue = go.FindByType<TextMeshProUGUI>("RewardValue");
        }

        public void SetPushId(uint pushId)
        {
            fromPushId = pushId;
        }

        public void SetHide(long day, long hour)
        {
            hideDay = day;
            hideHour = hour;
        }

        /// <summary>
        /// Returns the pair in (day, hour) order; both are 0 until SetHide has been called.
        /// </summary>
        public (long, long) GetHide()
        {
            return (hideDay, hideHour);
        }
    }
}
