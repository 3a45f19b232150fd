/*
 * Caches minigame files on disk through a throttled download queue. Forestall or ForestallFullPath
 * queues a request and adds FixedUpdate to the shared adaptor's per-frame update event.
 * FixedUpdate starts up to 16 downloads at once, counted by parlDown. A file already on disk
 * completes at once with code 0; any other file is fetched by OnlineAssetMgr.DownloadMinigameFile
 * and written. A failed fetch reports 65540 (CANT_MOVE), removes any partial file, records the
 * fault and quits after a single real-name check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Peldatia.Framework;
namespace Peldatia.FirmWare
{
	public static partial class MinigameOnlineAssetMgr
	{
		/// <summary>
		/// Receives a localized message just before the game quits on a failed download.
		/// </summary>
		private static Action<string> _onAssetFault;

		private static readonly string _cacheFolder = PersistentDataPath.GetRootPath() + "/files/assets/cache/download";

		private static readonly Queue<MinigameForestallReq> _forestallQueue = new Queue<MinigameForestallReq>();

		private static readonly StringBuilder _sBuilder = new StringBuilder();

		private static Action _errorLock;

		/// <summary>
		/// Set when the fault is first logged, so the log and the quit happen once.
		/// </summary>
		private static bool _errorExit;

		/// <summary>
		/// Set on the first failure; later failures start no new real-name check.
		/// </summary>
		private static bool _errorPause;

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

		private static string CacheFolder
		{
			get
			{
				return _cacheFolder;
			}
		}

		private static Queue<MinigameForestallReq> ForestallQueue => _forestallQueue;

		/// <summary>
		/// Downloads started but not yet called back; FixedUpdate starts no new one while this is
		/// 16 or more.
		/// </summary>
		private static int parlDown
		{
			get;
			set;
		}

		private static StringBuilder SBuilder => _sBuilder;

		public static MinigameForestallReq Forestall(string assetPath)
		{
			string fullPath = $"{CacheFolder}/{assetPath}";
			return ForestallFullPath(fullPath);
		}

		public static MinigameForestallReq ForestallFullPath(string fullPath)
		{
			MinigameForestallReq minigameForestallReq = new MinigameForestallReq();
			minigameForestallReq.relPath = fullPath;
			ForestallQueue.Enqueue(minigameForestallReq);
			RuntimeThreadStartHelper.GetThreadAdp(-1).update += FixedUpdate;
			return minigameForestallReq;
		}

		private static void FixedUpdate(MonoAdaptor adp)
		{
			while (ForestallQueue.Count > 0 && parlDown < 16)
			{
				MinigameForestallReq req = ForestallQueue.Dequeue();
				// A cached file calls back before Download returns, which frees its slot at once
				// and lets the loop go on. When restart is true the request goes back to the end
				// of the queue.
				Download(req, delegate(int code, bool restart)
				{
					req.CallBack(code);
					parlDown--;
					if (restart)
					{
						ForestallQueue.Enqueue(req);
					}
					if (_errorLock != null)
					{
						_errorLock();
					}
				});
			}
		}

		private static Func<int> Download(MinigameForestallReq req, Action<int, bool> cb)
		{
			parlDown++;
			string relPath = req.relPath;
			string path = relPath;
			string directory = Path.GetDirectoryName(path);
			// The directory must exist before File.WriteAllBytes writes into it.
			if (!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}
			if (CheckFileExit(path))
			{
				cb(0, false);
			}
			else
			{
				DownloadFile(req, path, cb);
			}
			return () => 2;
		}

		private static bool CheckFileExit(string fullPath)
		{
			return File.Exists(fullPath);
		}

		private static void DownloadFile(MinigameForestallReq req, string fullPath, Action<int, bool> cb)
		{
			OnlineAssetMgr.DownloadMinigameFile(fullPath, delegate(byte[] data, uint fileHash)
			{
				File.WriteAllBytes(fullPath, data);
				if (req.ErrorHandle)
				{
					if (string.IsNullOrEmpty(fullPath))
					{
						cb(65548, false);
					}
					else
					{
						cb(0, false);
					}
				}
				else
				{
					cb(0, false);
				}
			}, delegate
			{
				// The waiter is released first, before the error handling below.
				cb(65540, false);
				if (!_errorPause)
				{
					_errorPause = true;
					NativeMgr.Current.CheckRealName(delegate
					{
						if (!_errorExit)
						{
							_errorExit = true;
							PlayerLog.Send("assetFault", "在线文件下载中出现了不可恢复性错误, 错误类型：CouldNotMove, FilePath : " + fullPath);
							_onAssetFault?.Invoke(Language.GetText("Loading_file_error_check_the_Internet"));
							NativeMgr.Current.QuiteGame();
						}
					});
				}
				long fgSize = OnlineAssetMgr.GetFgSize(false);
				long bgSize = OnlineAssetMgr.GetBgSize(false);
				Dictionary<string, string> data = new Dictionary<string, string>
				{
					{
						"file_path",
						fullPath
					},
					{
						"foreground_mininune",
						fgSize.ToString()
					},
					{
						"backgound_mininune",
						bgSize.ToString()
					}
				};
				// A partial file is removed so File.Exists does not take it as cached next time; a
				// failed delete is ignored so the reporting goes on.
				if (File.Exists(fullPath))
				{
					try
					{
						File.Delete(fullPath);
					}
					catch
					{
					}
				}
				NativeMgr.Current.AfEvent("file_download_error", data);
				if (!NativeMgr.Current.UserIsCertification() && NativeMgr.Current.GetUserAge() < 18)
				{
					LeHCCNetSDKAssetIfImpl.LogErrorType(3);
				}
				// Unity's bool test treats a destroyed Text as missing; when one is found, it
				// shows the failing path.
				Text text = SingletonRoot.Root.FindByName("LYDebugGui")?.GetComponent<Text>();
				if (text)
				{
					StringBuilder sBuilder = SBuilder;
					sBuilder.Clear();
					sBuilder.AppendLine("File Error : File movefailed : ");
					sBuilder.AppendLine("src=" + fullPath);
					text.text = sBuilder.ToString();
					text.gameObject.SetActive(value: true);
				}
			});
		}

		/// <summary>
		/// Drops the first six '/'-separated parts and adds the cache scheme: "/a/b/c/d/e/f/g.png"
		/// splits into eight parts and keeps "f/g.png". A path with fewer than six parts throws.
		/// </summary>
		public static string GetAbsoluteUrl(string fullRelpath)
		{
			return "leyoappassets://cache/" + string.Join("/", fullRelpath.Split('/')[6..]);
		}
	}
}
