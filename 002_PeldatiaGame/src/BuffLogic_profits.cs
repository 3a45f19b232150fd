/*
 * Each call multiplies the prison's profitBuff by buffParams[0] percent, so 150 scales it by 1.5
 * on every tick.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
	public class BuffLogic_profits : BuffLogic
	{
		private float _timer;
		
		public override void Excute(EntityPrison entity, float dt)
		{
			entity.PrisonData.profitBuff *= BuffConfig.buffParams[0] / 100f;
			base.Excute(entity, dt);
		}
	}
}
