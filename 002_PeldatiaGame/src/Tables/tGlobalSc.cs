/*
 * Serializable container whose items array holds the tGlobal table rows.
 */
namespace Peldatia.Game.Tables{
	using System;

	[Serializable]
	public class tGlobalSc:ScTable
	{
		public tGlobal[] items;
	}
}
