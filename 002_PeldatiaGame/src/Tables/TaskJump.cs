/*
 * Serializable row type mapping a jump type and system id to a function name and an object
 * parameter array.
 */
using System;
using UnityEngine;
using UnityEngine.Scripting;

namespace Peldatia.Game.Tables
{
	[Serializable]
	public class tTaskJumpSc : ScTable
	{
		public tTaskJump[] items;
	}

    [Serializable]
    [Preserve]
    public class tTaskJump : TableItem
	{
		public ESystemJumpType jumpType;
		public uint systemId;
		public string funcName;
		public object[] param;
        #region TABLE_EXTEND_CODE
        #endregion
    }
}
