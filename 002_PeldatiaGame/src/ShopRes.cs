/*
 * Holds the UI types used by the shop window. `ShopRes` binds the child widgets of one resource
 * slot and shows the player's bag count for an item. `ShopTabRedPointEvent` builds the red-point
 * matcher list from the shop tag table.
 */
using UnityEngine;
using System;
using Peldatia.Game.Tables;
using Peldatia.FirmWare;
using System.Collections.Generic;
using Peldatia.Framework;
using UnityEngine.EventSystems;
using Newtonsoft.Json;

namespace Peldatia.Game
{
    #region 商店类型声明
    /// <summary>
    /// 资源Icon Class
    /// </summary>
    public class ShopRes
    {
        public GameObject root;
        public UnityEngine.UI.Image icon;
        public TMPro.TextMeshProUGUI num;
        public EventAdaptor resBtn;
        public ShopRes(GameObject root)
        {
            this.root = root;
            // Children are found by the names "icon", "txt" and "plus" under the given root.
            icon = root.FindByType<UnityEngine.UI.Image>("icon");
            num = root.FindByType<TMPro.TextMeshProUGUI>("txt");
            resBtn = root.FindByType<EventAdaptor>("plus");
        }

        public void Refresh(uint id)
        {
            var data = BagController.GetItemCount(id);
            // The cash resource is formatted through the `AddCash` attribute converter; any other
            // item shows its plain count.
            if (id == BagController.GetCashSourceId())
            {
                num.text = Peldatia.Game.Tables.tAttribute.AttributeValueConverToString(Attributes.AddCash, data);
            }
            else
            {
                num.text = data.ToString();
            }
        }

    }
    /// <summary>
    /// 商店窗口标签页红点初始化时
    /// 发送事件
    /// </summary>
    public class ShopTabRedPointEvent : RedPointEvent
    {
        /// <summary>
        /// 页签索引
        /// </summary>
        public int index;
        public int count;
        public override void InitRedPointData()
        {
            // Adds one pair per `tShopTag` row. Each pair has a single matcher
            // (`ShopTabRedPoint(index)`, 0, 0) and carries `count` as its value.
            CurrentMatcherPairs = new List<Tuple<List<Tuple<string, int, int>>, long>>();

            for (var i = 0; i < Table<Peldatia.Game.Tables.tShopTag>.Count; i++)
            {
                var matcherPair = new List<Tuple<string, int, int>>();
                matcherPair.Add(new Tuple<string, int, int>(RedPointID.ShopTabRedPoint(index), 0, 0));
                CurrentMatcherPairs.Add(new Tuple<List<Tuple<string, int, int>>, long>(matcherPair, count));
            }
        }
    }
    #endregion
}
