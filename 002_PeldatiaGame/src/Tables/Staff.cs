/*
 * Defines staff table rows and lookups by character type, room and scene. Three of the lookups
 * filter one column through FinItemsByMatch. The index lookup instead does a linear scan with
 * Table<tStaff>.At.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Scripting;

namespace Peldatia.Game.Tables
{
	[Serializable]
	public class tStaffSc : ScTable
	{
		public tStaff[] items;
	}

    [Serializable]
    [Preserve]
    public class tStaff : TableItem<tStaff>
    {
        public uint name; //--
        public eCharacterType type; //--
        public uint scene; //--
        public uint room; //--
        public long[] in_cost; //=
        public int limit; //--
        public long[] cost; //--
        public long hp; //--
        public long attack; //--
        public long range; //--
        public long attack_range; //--
        public long speed; //--
        public long runSpeed; //--
        public long clean_speed; //--
        public long recoverSpeed; //页面上刷新血量速度（每秒）
        public string prefab;
        public int startAmount; //十秒后的派发数量
        public string[] leisure_act; //闲置动作

        #region TABLE_EXTEND_CODE
        public static tStaff GetStaffByType(eCharacterType type)
        {
            // Indexes [0] without a length check, so a type with no matching row fails here
            // instead of returning null, unlike the tStatistics lookup.
            var cols = new Dictionary<string, long>(2);
            cols.Add("type", (long) type);
            return Table<tStaff>.FinItemsByMatch(cols)[0];
        }

        public static tStaff GetStaffByRoom(uint roomId)
        {
            // Matches on the room column and, like the type lookup, takes the first row with no
            // empty check.
            var cols = new Dictionary<string, long>(2);
            cols.Add("room", (long) roomId);
            return Table<tStaff>.FinItemsByMatch(cols)[0];
        }

        public static int GetStaffIndex(eCharacterType type)
        {
            // Returns the position of the first row whose type matches. It also returns 0 when
            // nothing matches, which is the same value as a match at row 0.
            int result = 0;
            for (int i = 0; i < Table<tStaff>.Count; i++)
            {
                if (Table<tStaff>.At(i).type == type)
                {
                    result = i;
                    break;
                }
            }

            return result;
        }

        public static uint[] GetStaffInScene(uint sceneId)
        {
            // Collects the id of each row in the scene, in the order FinItemsByMatch returns them.
            // For example, matching rows with ids 3 and 7 give {3, 7}.
            var cols = new Dictionary<string, long>(2);
            cols.Add("scene", sceneId);
            tStaff[] res = Table<tStaff>.FinItemsByMatch(cols);
            uint[] staffId = new uint[res.Length];
            for (int i = 0; i < res.Length; i++)
                staffId[i] = res[i].id;

            return staffId;
        }

        #endregion
    }
}
