/*
 * Holds one active buff built from a tBuff row. The constructor allocates a BuffLogic for each
 * logic id in the row. Excute advances the buff's own timer and ticks the logics from last to
 * first, and IsEnd compares that timer with the configured duration.
 */
using System.Collections.Generic;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
	public class Buff
	{
		public eBuffType EBuffType { get; protected set; }
		public tBuff BuffConfig { get; protected set; }

		public Buff(tBuff buff)
		{
			EBuffType = buff.buffType;
			BuffConfig = buff;
			_timer = 0;

			if (buff.buffs != null)
			{
				foreach (uint logicId in buff.buffs)
				{
					BuffLogic logic = BuffLogic.Alloc(Table<tBuffLogic>.FindItemByID(logicId));
					if (_logics == null)
					{
						_logics = new List<BuffLogic>(2);
					}

					_logics.Add(logic);
				}
			}
		}

		public void Excute(EntityPrison entity, float dt)
		{
			_timer += dt;
			if (_logics != null && _logics.Count > 0)
			{
				for (int i = _logics.Count - 1; i>= 0; i--)
				{
					_logics[i].Excute(entity, dt);
				}
			}
		}

		public void Remove()
		{
			if (_logics != null)
			{
				_logics.Clear();
			}
		}

		public bool IsEnd
		{
			get
			{
				// A duration of zero or less means the buff never expires by time.
				if (BuffConfig.duration <= 0)
				{
					return false;
				}

				return _timer >= BuffConfig.duration;
			}
		}

		private float _timer;
		
		protected List<BuffLogic> _logics;
	}
}
