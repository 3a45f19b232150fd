/*
 * ForestallReq lets a coroutine yield until the download callback fires; keepWaiting stays true
 * until then.
 */
using Peldatia.FirmWare;
using UnityEngine;
namespace Peldatia.FirmWare
{
	public static partial class OnlineAssetMgr
	{
		public class ForestallReq : CustomYieldInstruction
		{
			private string _relPath;

			private bool _called;

			private int _code;

			public string relPath
			{
				get
				{
					return _relPath;
				}
				internal set
				{
					_relPath = value;
					_code = 2;
				}
			}

			/// <summary>
			/// Only the first call sets code and finish; later calls are ignored, so a re-queued
			/// request keeps its first result.
			/// </summary>
			internal void CallBack(int code)
			{
				if (!_called)
				{
					_called = true;
					this.code = code;
					finish = true;
				}
			}

			public override bool keepWaiting => !finish;

			internal bool finish { get; private set; } = false;


			public int code
			{
				get
				{
					return _code;
				}
				internal set
				{
					_code = value;
				}
			}
		}
	}
}
