/*
 * Raises an attribute toward a ceiling: every buffParams[0] seconds it passes SetProperty a change
 * of buffParams[1] for attribute buffParams[2], cut so the value stops at buffParams[3]. Leftover
 * time carries into the next period.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
	public class BuffLogic_addAtts : BuffLogic
	{
		private float _timer;
		
		public override void Excute(EntityPrison entity, float dt)
		{
			_timer += dt;
			if (_timer >= BuffConfig.buffParams[0])
			{
				_timer -= BuffConfig.buffParams[0];
				
				var val = entity.GetProperty((Attributes)BuffConfig.buffParams[2]);
				long threshold = BuffConfig.buffParams[3];
				if (val.Item1 < threshold)
				{
					long change = BuffConfig.buffParams[1];
					if (val.Item1 + change > threshold)
					{
						// For example, value 95, step 10 and ceiling 100 give a change of 5.
						change = threshold - val.Item1;
					}

					entity.SetProperty((Attributes)BuffConfig.buffParams[2], change);
				}
			}

			base.Excute(entity, dt);
		}
	}
}
