/*
 * Shows toast-style messages by filling the Param of a shared event in EventCollection and
 * emitting it through EventEmitter. Plain tips, tips at a world position, and tips with a title,
 * icon and button are supported, as is a flying-icon animation for currency items. The event
 * objects are reused across calls, so each method clears or overwrites every field before
 * emitting.
 */
using Peldatia.FirmWare;
using Peldatia.Game.Tables;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Peldatia.Game
{
    public static class Tips
    {
        public static void ShowTips(string content)
        {
            // Clear resets the shared Param first, so values set by an earlier tip do not leak
            // into this one.
            EventCollection.TipsEvent.Param.Clear();
            EventCollection.TipsEvent.Param.Content = content;
            EventEmitter.Emit(EventCollection.TipsEvent);
        }

        public static void ShowEarnTips(string content,Vector3 worldPos)
        {
            EventCollection.EarnTipsEvent.Param.Clear();
            EventCollection.EarnTipsEvent.Param.Content = content;
            // The world position is passed as given, unlike ShowAddItemTween, which converts its
            // start point to screen space.
            EventCollection.EarnTipsEvent.Param.Position = worldPos;
            EventEmitter.Emit(EventCollection.EarnTipsEvent);
        }

        /// <summary>根据多语言id显示提示</summary>
        /// <param name="langId"></param>
        public static void ShowTips(uint langId)
        {
            // The language id is turned into text first, then sent through the plain-string
            // overload.
            ShowTips(LanguageUtility.ToWords(langId));
        }

        public static void ShowBtnTips(string title, string content, string iconName, System.Action<EventAdaptor, PointerEventData> action,bool showBtn=false,string btnTxt=null)
        {
            // After Clear, every field is set again, including a null button text and an action,
            // so nothing is left from the last button tip.
            EventCollection.BtnTipsEvent.Param.Clear();
            EventCollection.BtnTipsEvent.Param.Title = title;
            EventCollection.BtnTipsEvent.Param.Content = content;
            EventCollection.BtnTipsEvent.Param.IconName = iconName;
            EventCollection.BtnTipsEvent.Param.ShowBtn = showBtn;
            EventCollection.BtnTipsEvent.Param.BtnTxt = btnTxt;
            EventCollection.BtnTipsEvent.Param.action = action;

            EventEmitter.Emit(EventCollection.BtnTipsEvent);
        }

        /// <summary>
        /// 获得物品的提示（应该暂时都走的物品表，就算是code类的道具 也应该先配表的，暂时没考虑code类的道具的处理方法）
        /// </summary>
        /// <param name="id">物品id</param>
        /// <param name="startPos">起始位置</param>
        /// <param name="endPos">结束位置</param>
        public static void ShowAddItemTween(uint id,Vector3 startPos,Vector3 endPos)
        {
            // Only items of type Currency produce the flying-icon event; any other item type emits
            // nothing.
            if (Table<tItem>.FindItemByID(id).itemType == EnumDefine.ItemType.Currency)
            {
                EventCollection.displayFlyIconEvent.sourceId = id;
                // A zero startPos becomes a screen point of zero. Any other start is converted
                // from world space to screen space through the UI camera, while endPos is passed
                // unchanged.
                EventCollection.displayFlyIconEvent.startPos = (startPos != Vector3.zero ? RectTransformUtility.WorldToScreenPoint(UINode.UiCamera, startPos) : Vector2.zero);
                EventCollection.displayFlyIconEvent.endPos = endPos;
                EventEmitter.Emit(EventCollection.displayFlyIconEvent);
            }
        }
    }
}
