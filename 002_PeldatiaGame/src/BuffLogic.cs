/*
 * Base class for buff effects. Alloc uses reflection to build the subclass named BuffLogic_ plus
 * the row's logic type and calls Init on it. An unmatched type logs an error and returns null.
 */
using System;
using Peldatia.FirmWare;
using Peldatia.Game;
using Peldatia.Game.Tables;
using DG.Tweening;

namespace Peldatia.Game
{
	public abstract class BuffLogic
	{
		private float _timer;

		public eBuffLogicType EBuffType { get; protected set; }
		public tBuffLogic BuffConfig { get; protected set; }

		public virtual void Init(eBuffLogicType buffType, tBuffLogic buff)
		{
			EBuffType = buffType;
			BuffConfig = buff;
			_timer = 0;
		}
		
		public virtual void Excute(EntityPrison entity, float dt)
		{
			_timer += dt;
		}

		public virtual void OnRemove()
		{
		}

		public static BuffLogic Alloc(tBuffLogic buff)
		{
			// For example, a type value named addAtts resolves to Peldatia.Game.BuffLogic_addAtts.
			Type type = Type.GetType("Peldatia.Game.BuffLogic_" + buff.buffLogicType);
			if (type != null)
			{
				var bl = Activator.CreateInstance(type) as BuffLogic;
				bl.Init(buff.buffLogicType, buff);
				return bl;
			}
			else
			{
				ULogger.Error(1, string.Format("不支持的技能类型 {0}", buff.buffLogicType));
				return null;
			}
		}
	}
}
