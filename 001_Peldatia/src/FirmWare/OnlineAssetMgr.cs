/*
 * Queues cached-asset downloads and keeps the patch version file. Forestall starts the loop if
 * needed and queues a request. While running, LateUpdate is hooked to the shared adaptor and
 * starts downloads until AssetLoadCtrlLib.MAX_PARKING_DOWNLOAD are in flight, counted by parlDown.
 * Each finished download decrements parlDown and completes its request. InitPatchVersion writes or
 * checks a version header file and quits through a real-name check when the header does not match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
namespace Peldatia.FirmWare
{
	public static partial class OnlineAssetMgr
	{
		private static long _totalSize;

		private static Action<string> _onAssetFault;

		private static readonly List<Func<int>> _singleDownloadSizes = new List<Func<int>>();

		private static readonly string _dataSaveFolder = PersistentDataPath.GetRootPath() + "/files/assets/data";

		private static readonly string _cacheFolder = PersistentDataPath.GetRootPath() + "/files/assets/cache/download";

		private static readonly Queue<ForestallReq> _forestallQueue = new Queue<ForestallReq>();

		private static readonly StringBuilder _sBuilder = new StringBuilder();

		public static event Action<string> OnAssetFault
		{
			add
			{
				_onAssetFault = (Action<string>)Delegate.Combine(_onAssetFault, value);
			}
			remove
			{
				_onAssetFault = (Action<string>)Delegate.Remove(_onAssetFault, value);
			}
		}

		public static bool IsRunning
		{
			get;
			private set;
		}

		/// <summary>
		/// Summed lazily from the size functions, skipping values of 0 or less: 100, -1 and 50 give
		/// 150. A sum of 0 is recomputed on each read. Once the sum is non-zero it is kept, even if
		/// the list changes.
		/// </summary>
		public static long TotalSize
		{
			get
			{
				if (_totalSize == 0L)
				{
					foreach (Func<int> item in singleDownloadSizes)
					{
						int size = item();
						if (size > 0)
						{
							_totalSize += size;
						}
					}
				}
				return _totalSize;
			}
		}

		public static bool SilentDownWhileFault
		{
			get;
			set;
		}

		public static int TotalAssetsCount
		{
			get;
			private set;
		}

		public static int DownloadedAssetsCount
		{
			get;
			private set;
		}

		public static int BatchDownLoadedSize
		{
			// batchDownLoadingSize minus 1024 per download in flight. The uint minus int is
			// computed as long, so 2048 with three downloads in flight gives -1024 rather than a
			// wrapped value.
			get
			{
				return (int)(batchDownLoadingSize - parlDown * 1024);
			}
		}

		public static uint batchDownLoadingSize
		{
			get;
			private set;
		}

		public static long WaitingSize
		{
			get;
			private set;
		}

		private static List<Func<int>> singleDownloadSizes => _singleDownloadSizes;

		private static string DataSaveFolder => _dataSaveFolder;

		private static string CacheFolder => _cacheFolder;

		internal static List<string> OrderringAssets
		{
			get;
			private set;
		}

		private static Queue<ForestallReq> ForestallQueue => _forestallQueue;

		private static int parlDown
		{
			get;
			set;
		}

		private static StringBuilder SBuilder => _sBuilder;

		/// <summary>
		/// A missing file is created holding a four-byte header: the high 16 bits are PATCH_VERSION
		/// and the low 16 bits are versionCode, each masked to 16 bits. For example, PATCH_VERSION
		/// 3 and versionCode 70000 give 0x00031170. An existing file that fails ReadFromFile is
		/// deleted, and the game quits after the real-name check without calling callback;
		/// otherwise callback gets 65540.
		/// </summary>
		internal static void InitPatchVersion(uint versionCode, Action<int> callback)
		{
			string configPath = $"{PersistentDataPath.GetRootPath()}/files/Breezeyard.config";
			FileInfo fileInfo = new FileInfo(configPath);
			if (!fileInfo.Exists)
			{
				if (!fileInfo.Directory.Exists)
				{
					Directory.CreateDirectory(fileInfo.DirectoryName);
				}
				uint header = 0u;
				using (FileStream fileStream = fileInfo.OpenWrite())
				{
					using BinaryWriter binaryWriter = new BinaryWriter(fileStream);
					header |= 0u;
					header |= (AssetLoadCtrlLib.PATCH_VERSION & 0xFFFF) << 16;
					header |= versionCode & 0xFFFF;
					binaryWriter.Write(header);
				}
				callback(65540);
			}
			else if (ReadFromFile(fileInfo) < 0)
			{
				NativeMgr.Current.CheckRealName(delegate
				{
					File.Delete(configPath);
					NativeMgr.Current.QuiteGame();
				});
			}
			else
			{
				callback(65540);
			}
		}

		/// <summary>
		/// Returns 1 only when the low half equals BENCHMARK_ASSET_UP_VERSION and the high half
		/// equals PATCH_VERSION. A file too short or unreadable throws and gives -1.
		/// </summary>
		private static int ReadFromFile(FileInfo assignVersionFile)
		{
			try
			{
				using FileStream input = assignVersionFile.OpenRead();
				using BinaryReader binaryReader = new BinaryReader(input);
				uint header = binaryReader.ReadUInt32();
				uint benchmarkVersion = AssetLoadCtrlLib.BENCHMARK_ASSET_UP_VERSION;
				return ((header & 0xFFFF) == benchmarkVersion && ((header & 0xFFFF0000u) >> 16) == AssetLoadCtrlLib.PATCH_VERSION) ? 1 : (-1);
			}
			catch
			{
				return -1;
			}
		}

		/// <summary>
		/// assetPath is relative to the cache folder; Download joins the two.
		/// </summary>
		public static ForestallReq Forestall(string assetPath)
		{
			if (!IsRunning)
			{
				Start();
			}
			ForestallReq forestallReq = new ForestallReq();
			forestallReq.relPath = assetPath;
			ForestallQueue.Enqueue(forestallReq);
			return forestallReq;
		}

		public static void Start()
		{
			if (!IsRunning)
			{
				IsRunning = true;
				// LateUpdate runs on the shared adaptor's lateUpdate event; Stop unhooks it.
				RuntimeThreadStartHelper.GetThreadAdp(-1).lateUpdate += LateUpdate;
			}
		}

		/// <summary>
		/// Queued requests stay queued while stopped and are served again after the next Start.
		/// </summary>
		public static void Stop()
		{
			if (IsRunning)
			{
				IsRunning = false;
				RuntimeThreadStartHelper.GetThreadAdp(-1).lateUpdate -= LateUpdate;
			}
		}

		/// <summary>
		/// A cached asset calls back before Download returns and frees its slot at once, so one
		/// frame can serve many cache hits. When restart is true the request goes back to the end
		/// of the queue.
		/// </summary>
		private static void LateUpdate(MonoAdaptor adp)
		{
			while (ForestallQueue.Count > 0 && parlDown < AssetLoadCtrlLib.MAX_PARKING_DOWNLOAD)
			{
				ForestallReq req = ForestallQueue.Dequeue();
				Download(req.relPath, delegate(int code, bool restart)
				{
					req.CallBack(code);
					parlDown--;
					if (restart)
					{
						ForestallQueue.Enqueue(req);
					}
				});
			}
		}

		private static Func<int> Download(string relPath, Action<int, bool> cb)
		{
			parlDown++;
			string path = $"{CacheFolder}/{relPath}";
			string directory = Path.GetDirectoryName(path);
			// The directory must exist before File.WriteAllBytes writes the fetched file.
			if (!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}
			// A file already in the cache is used as it is; otherwise it is fetched from the CDN into
			// the cache, and a failed fetch reports NET_FAILED.
			if (AssetLoadCtrlLib.QueryPatchAssetCache(relPath, out var size))
			{
				cb(0, false);
			}
			else
			{
				DownloadMinigameFile(path, delegate(byte[] data, uint fileHash)
				{
					File.WriteAllBytes(path, data);
					cb(0, false);
				}, delegate
				{
					cb((int)LocalCode.NET_FAILED, false);
				});
			}
			return () => 2;
		}
	}
}
