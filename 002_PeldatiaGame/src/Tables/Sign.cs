/*
 * Defines sign-in table rows and finds where the next group starts; a group begins at any row
 * whose reset is nonzero.
 */
using System;
using UnityEngine.Scripting;

namespace Peldatia.Game.Tables
{
	[Serializable]
	public class tSignSc : ScTable
	{
		public tSign[] items;
	}

    [Serializable]
    [Preserve]
    public class tSign : TableItem
	{
		public uint[] awards;
		public int ottoUse;
		public int reset;
        #region TABLE_EXTEND_CODE
        /// <summary>
        /// Scans forward from index+1 for a nonzero reset, then wraps to a scan from row 0. With
        /// resets 1,0,0,1,0 and index 3, it returns 0. It returns -1 only if no row has a nonzero
        /// reset.
        /// </summary>
        public static int GetNextGroupIndex(int index)
        {
            var findIndex = -1;
            var length = Table<tSign>.Count;
            // 这是下一组第一天
            for (int i = index + 1; i < length; ++i)
            {
                if (Table<tSign>.At(i).reset != 0)
                {
                    findIndex = i;
                    break;
                }
            }
            if (findIndex == -1)
            {
                for (int i = 0; i < length; ++i)
                {
                    if (Table<tSign>.At(i).reset != 0)
                    {
                        findIndex = i;
                        break;
                    }
                }
            }
            return findIndex;
        }
        #endregion
    }
}
