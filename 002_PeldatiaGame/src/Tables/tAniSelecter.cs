/*
 * Maps a character type and an action tag to an animation group id. On its first call,
 * GetAniGroupTag builds a static index from character type to tag to row id over all tAniSelecter
 * rows. It returns groups[0], or groups[1] when isCrazy is set and the row has more than one
 * group.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Scripting;

namespace Peldatia.Game.Tables
{
	
	[Serializable]
	public class tAniSelecterSc:ScTable
	{
		public tAniSelecter[] items;
	}
	
	/// <summary>
	/// 角色动作表
    /// 表3
	/// </summary>
	[Serializable]
	[Preserve]
	public class tAniSelecter : TableItem
	{
		/// <summary>
		/// 标签，总数
		/// </summary>
		public uint tag;

		/// <summary>
		/// 角色类型
		/// </summary>
		public eCharacterType characterType;

		/// <summary>
		/// 某个角色管用同一tag时，需要在这里区分（如彩总）
		/// </summary>
		public uint[] groups;

		static Dictionary<eCharacterType, Dictionary<uint, uint>> _matchs;
		
		public static uint GetAniGroupTag(eCharacterType characterType, uint tag, bool isCrazy)
		{
			if(_matchs == null)
			{
                _matchs = new Dictionary<eCharacterType, Dictionary<uint, uint>>(8);
				foreach (var item in Table<tAniSelecter>.TableValues)
				{
					if (!_matchs.ContainsKey(item.characterType))
					{
						_matchs.Add(item.characterType, new Dictionary<uint, uint>(8));
					}
					// A repeated (characterType, tag) pair makes Add throw while the index is
					// being built.
					_matchs[item.characterType].Add(item.tag, item.id);
				}
			}

			// An unknown type or tag throws KeyNotFoundException here.
			tAniSelecter tas = Table<tAniSelecter>.FindItemByID(_matchs[characterType][tag]);
			if (tas.groups.Length == 1)
			{
				return tas.groups[0];
			}
			return tas.groups[isCrazy ? 1 : 0];
		}
	}
}
