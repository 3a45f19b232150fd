using UnityEngine;
namespace Peldatia.FirmWare
{
	public static partial class MinigameOnlineAssetMgr
	{
		/// <summary>
		/// Unlike ForestallReq, setting relPath leaves code at 0 until a result arrives.
		/// </summary>
		public class MinigameForestallReq : CustomYieldInstruction
		{
			private string _relPath;

			private bool _called;

			private int _code;

			private AssetBundle _assetBundle;

			private bool _errorHandle;

			/// <summary>
			/// Full path or URL the request reads from.
			/// </summary>
			public string url;

			/// <summary>
			/// The file's text, for text requests.
			/// </summary>
			public TextAsset text;

			/// <summary>
			/// The loaded bundle, held as a loader bundle cache.
			/// </summary>
			internal LoaderMgr.ABundleLoader.ABundleHolder.ABundleCache abundle;

			public string relPath
			{
				get
				{
					return _relPath;
				}
				internal set
				{
					_relPath = value;
				}
			}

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

			public AssetBundle AssetBundle
			{
				get
				{
					return _assetBundle;
				}
				set
				{
					_assetBundle = value;
				}
			}

			/// <summary>
			/// When set, the download path checks fullPath before reporting success.
			/// </summary>
			public bool ErrorHandle
			{
				get
				{
					return _errorHandle;
				}
				set
				{
					_errorHandle = value;
				}
			}
		}
	}
}
