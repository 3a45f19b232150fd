/*
 * Serializable row type for timed behaviours: time ints, show and direct-effect flags, plus the
 * scene, npc type, event and room type they apply to.
 */
using System;

namespace Peldatia.Game.Tables
{
	[Serializable]
	public class tTimeBehaviorSc : ScTable
	{
		public tTimeBehavior[] items;
	}
	
	[Serializable]
	public class tTimeBehavior : TableItem
	{
		public int[] time;
		public bool isShow; //是否显示
		public bool directEffect;
		public uint scene; //生效场景
		public eCharacterType npc; //生效NPC
		public uint events; //生效事件
		public string tureIcon;
		public string icon;
		public uint name;
		public uint desc;
		public eRoomType roomtype;
        #region TABLE_EXTEND_CODE
        #endregion
    }
}
