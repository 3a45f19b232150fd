/*
 * Hands out ids for scene objects counting up from ItemIdOffect, and lists the scene item kinds.
 */
using System;

namespace Peldatia.Game
{
    /// <summary>
    /// 场景标识ID
    /// 应用: 当点击场景时，根据该ID判断点击的是那个区域那个房间
    /// 主要景区的id和房间的id不能重复，自己添加的模型id保持自增,我们会自行处理冲突问题
    /// </summary>
    public class SceneItemID
    {

        public const uint ItemIdOffect = 1000000;
        private static uint _curId = ItemIdOffect;

        /// <summary>
        /// Pre-increments a shared static counter, so the first id is 1000001 and every read of the
        /// property consumes a new id.
        /// </summary>
        public static uint NewItemId => ++_curId;

        [Flags]
        public enum SceneItemType
        {
            region,
            room,
            fur,
            pet,    //撤场的病人也在此枚举
            dragItem,
        }
    }
}
