/*
 * Runs the startup patch check. DoPatcher stores the finish callback and the UI, then builds
 * VerBrief from the repository inside the UI's Init callback. When the current version already
 * equals latest, it finishes at once. Otherwise DoRealPatcher works through error codes, the
 * base-package check, and forced or optional update prompts, then downloads version data and
 * installs a full or diff patch. Every finish goes through OnPatchCompleted with string codes, and
 * a failure prompt can retry by running DoRealPatcher again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace Peldatia.FirmWare
{
	public static partial class Patcher
	{
		/// <summary>
		/// UI hooks the patch flow waits on; each method that takes a callback must call it for the
		/// flow to go on.
		/// </summary>
		internal interface IPatcherUI
		{
			void Init(Action callback);

			void OnStageChange(Stage stage);

			void OnForeceUpdate(Action<int> callback);

			void OnNotForceUpdate(Action<int> callback);

			void OnPkgOutOfDate();

			void OnUpdateNeedRestart();

			/// <summary>
			/// withRetry runs DoRealPatcher again from the start, and isSilence skips resetting the
			/// shown stage first. Without retry nothing further runs.
			/// </summary>
			void OnUpdateFaild(Action<bool, bool> callback);
		}

		public enum Stage
		{
			None,
			CheckUpdate,
			UpdateSource,
			UpdateCompleted,
			DownloadAppConfig,
			DownloadAb1,
			LoadAb1,
			DisPatch
		}

		/// <summary>
		/// Receives the completion codes; when this is null, OnPatchCompleted may notify
		/// AssetLoadCtrlLib instead.
		/// </summary>
		private static Action<string[]> PatchFinishCallback
		{
			get;
			set;
		}

		private static IPatcherUI UISync
		{
			get;
			set;
		}

		internal static void DoPatcher(Action<string[]> patchFinishCallBack, IPatcherUI uiSync)
		{
			PatchFinishCallback = patchFinishCallBack;
			UISync = uiSync;
			// Exceptions raised during this call, including in an Init callback run synchronously,
			// end the patch with OtherError; ones raised later in asynchronous callbacks are not
			// caught here.
			try
			{
				Repository repo = AssetLoadCtrlLib.OverrideVersionValue(AssetLoadCtrlLib.PATCH_VERSION);
				uiSync.Init(delegate
				{
					VerBrief = new VersionBrief
					{
						latest = (int)AssetLoadCtrlLib.OverrideVersionValue(repo).latest,
						version = (int)AssetLoadCtrlLib.OverrideVersionValue(repo).CurVersion,
						forceUpdate = repo.force,
						PatchingInfo = AssetLoadCtrlLib.OverrideVersionValue(repo).PatchingInfo
					};
					// Already on the latest version: finish with HasDonePatch and skip
					// DoRealPatcher.
					if (VerBrief.version == (int)AssetLoadCtrlLib.OverrideVersionValue(repo).latest)
					{
						OnPatchCompleted(new string[1]
						{
							FirPatchCompleteCode.HasDonePatch
						});
					}
					else
					{
						DoRealPatcher();
					}
				});
			}
			catch (Exception ex)
			{
				Debug.LogWarning("ex:" + ex.Message);
				OnPatchCompleted(new string[1] { FirPatchCompleteCode.OtherError });
			}
		}

		/// <summary>
		/// Also logs the seconds since startup as the initial loading time. NotifyWhenDoneUpatch
		/// runs only when there is no finish callback and hashUpdate is false.
		/// </summary>
		private static void OnPatchCompleted(string[] args, bool hashUpdate = true)
		{
			AssetLoadCtrlLib.OverrideVersionValue();
			PlayerLog.Send("initial_loading_time", Time.realtimeSinceStartup.ToString());
			if (PatchFinishCallback != null)
			{
				PatchFinishCallback(args);
			}
			else if (!hashUpdate)
			{
				AssetLoadCtrlLib.NotifyWhenDoneUpatch();
			}
		}

		/// <summary>
		/// Checks run in a fixed order, and the first match ends the pass: missing brief,
		/// NO_PATCHER_VALID, base package too old, NEED_RESTART, already built in, then the forced
		/// or optional update.
		/// </summary>
		private static void DoRealPatcher()
		{
			UISync.OnStageChange(Stage.CheckUpdate);
			VersionBrief version = VerBrief;
			// No brief: show the failure prompt; a retry runs this method again.
			if (version == null)
			{
				UISync.OnUpdateFaild(delegate(bool withRetry, bool isSilence)
				{
					if (withRetry)
					{
						if (!isSilence)
						{
							UISync.OnStageChange(Stage.CheckUpdate);
						}
						DoRealPatcher();
					}
				});
				return;
			}
			Debug.LogFormat("patchFrom: {0}, downRoot: {1}, latest: {2}, version: {3}, fupdate {4}", new object[5] { version.patchFrom, version.downRoot, version.latest, version.version, version.forceUpdate });
			// 65550 is LocalCode.NO_PATCHER_VALID.
			if (version.errcode == 65550)
			{
				OnPatchCompleted(new string[1] { FirPatchCompleteCode.NoPatcherValid });
				return;
			}
			// The brief needs a newer base package than this build's PATCH_VERSION.
			if (version.patchFrom > AssetLoadCtrlLib.PATCH_VERSION)
			{
				UISync.OnPkgOutOfDate();
				OnPatchCompleted(new string[1] { FirPatchCompleteCode.PackageOutDate });
				return;
			}
			// 65549 is LocalCode.NEED_RESTART.
			if (version.errcode == 65549)
			{
				UISync.OnUpdateNeedRestart();
				OnPatchCompleted(new string[1] { FirPatchCompleteCode.NeedRestart });
				return;
			}
			// Version already built in: record latest in the patch version file and delete
			// files/patching/Download. Then finish with UpdateSucc, buildIn and latest, for
			// example {UpdateSucc, "5", "7"}.
			if (version.buildIn == version.version)
			{
				// Cleared first, so a later DoRealPatcher call takes the missing-brief branch.
				VerBrief = null;
				UISync.OnStageChange(Stage.UpdateSource);
				OnlineAssetMgr.InitPatchVersion((uint)version.latest, delegate
				{
					IO.DeleteFolder(Path.Combine(PersistentDataPath.GetRootPath(), "files/patching/Download"), delegate
					{
						UISync.OnStageChange(Stage.UpdateCompleted);
						OnPatchCompleted(new string[3] { FirPatchCompleteCode.UpdateSucc, version.buildIn.ToString(), version.latest.ToString() });
					});
				});
				return;
			}
			if (version.forceUpdate)
			{
				UISync.OnForeceUpdate(delegate(int id)
				{
					// Only id 65540 continues; any other id ends with PatchExitByQuit.
					if (id == 65540)
					{
						// The install folder is named version minus 9999, so version 10005 uses
						// files/patching/6, while versionDir below uses files/patching/10005.
						string patchDir = Path.Combine(PersistentDataPath.GetRootPath(), "files/patching", (version.version - 9999).ToString());
						// A complete install already on disk finishes as PatchDowned without
						// downloading.
						if (Directory.Exists(patchDir) && !PatchHelper.IsPatchIncomplete(patchDir))
						{
							OnPatchCompleted(new string[1] { FirPatchCompleteCode.PatchDowned });
							return;
						}
						UISync.OnStageChange(Stage.UpdateSource);
						OnlineAssetMgr.InitPatchVersion((uint)version.latest, delegate
						{
							// The callback's flag says whether the version data was obtained;
							// false shows the failure prompt.
							PatchHelper.DownloadVersionData(OnlineAssetMgr.Forestall("patching_" + version.version + "/version.data"), AssetLoadCtrlLib.OverrideVersionValue(), (int)version.version, delegate(bool s)
							{
								if (s)
								{
									// The platform extension comes from the version data, or else
									// from the whole text of extension.data.
									string extension = "";
									PatchVersionData versionData = PatchHelper.ReadVersionData(OnlineAssetMgr.Forestall("patching_" + version.version + "/version.data"));
									if (versionData != null && !string.IsNullOrEmpty(versionData.Extension(ABundlePath.PlatformString)))
									{
										extension = versionData.Extension(ABundlePath.PlatformString);
									}
									else
									{
										StreamReader streamReader = new StreamReader(new FileStream(OnlineAssetMgr.Forestall("patching_" + version.version + "/extension.data").relPath, FileMode.Open));
										string extensionText = streamReader.ReadToEnd();
										streamReader.Close();
										if (!string.IsNullOrEmpty(extensionText))
										{
											extension = extensionText;
										}
									}
									string versionDir = Path.Combine(PersistentDataPath.GetRootPath(), "files/patching", version.version.ToString());
									List<string> list = new List<string> { "china" };
									// Only an exact "china" extension takes the region path.
									bool useRegionPatch = !string.IsNullOrEmpty(extension) && list.Contains(extension);
									bool dirMissing = !Directory.Exists(patchDir);
									// A missing folder, or one with no files in any subfolder,
									// counts as empty.
									bool isEmpty = dirMissing;
									if (!isEmpty)
									{
										isEmpty = Directory.GetFiles(patchDir, "*", SearchOption.AllDirectories).Length == 0;
									}
									// Fresh install: region builds install in place, and the
									// others install from versionDir. This forced path passes
									// success: true; the optional path below is the same except
									// that it passes false.
									if (isEmpty)
									{
										if (dirMissing)
										{
											Directory.CreateDirectory(patchDir);
										}
										if (useRegionPatch)
										{
											PatchHelper.InstallPatch(patchDir, success: true, UISync);
										}
										else
										{
											PatchHelper.InstallPatchFrom(versionDir, patchDir, success: true, UISync);
										}
									}
									else if (useRegionPatch)
									{
										// Without a stored diff name a random one is used, so that
										// diff folder will not exist yet and has to be downloaded.
										string diffName = PatchHelper.ReadDiffName(OnlineAssetMgr.Forestall("patching_" + version.version + "/version.data").relPath);
										if (diffName == null)
										{
											diffName = Path.GetRandomFileName();
										}
										string diffDir = Path.Combine(PersistentDataPath.GetRootPath(), "files/patching/diff", version.version.ToString(), diffName);
										// A diff already on disk is reused; otherwise part.enc is
										// downloaded. The diff is prepared and applied to patchDir
										// before installing.
										if (Directory.Exists(diffDir) || PatchHelper.DownloadDiffPart(OnlineAssetMgr.Forestall("patching_" + version.version + "/part.enc")))
										{
											PatchHelper.PrepareDiff(patchDir, diffDir);
											PatchHelper.ApplyDiff(patchDir, diffDir);
											PatchHelper.InstallPatch(patchDir, success: true, UISync);
										}
										else
										{
											UISync.OnUpdateFaild(delegate(bool withRetry, bool isSilence)
											{
												if (withRetry)
												{
													if (!isSilence)
													{
														UISync.OnStageChange(Stage.UpdateSource);
													}
													DoRealPatcher();
												}
											});
										}
									}
									else if (PatchHelper.IsPatchIncomplete(patchDir) && !Directory.Exists(versionDir))
									{
										// Non-region, incomplete install with no versionDir: only
										// a diff folder already on disk is used, and nothing is
										// downloaded, so a missing folder goes straight to the
										// failure prompt.
										string diffName = PatchHelper.ReadDiffName(OnlineAssetMgr.Forestall("patching_" + version.version + "/version.data").relPath);
										if (diffName == null)
										{
											diffName = Path.GetRandomFileName();
										}
										string diffDir = Path.Combine(PersistentDataPath.GetRootPath(), "files/patching/diff", version.version.ToString(), diffName);
										if (Directory.Exists(diffDir))
										{
											PatchHelper.PrepareDiff(patchDir, diffDir);
											PatchHelper.ApplyDiff(patchDir, diffDir);
											// Installs from diffDir, unlike the region branch,
											// which installs patchDir in place.
											PatchHelper.InstallPatchFrom(diffDir, patchDir, success: true, UISync);
										}
										else
										{
											UISync.OnUpdateFaild(delegate(bool withRetry, bool isSilence)
											{
												if (withRetry)
												{
													if (!isSilence)
													{
														UISync.OnStageChange(Stage.UpdateSource);
													}
													DoRealPatcher();
												}
											});
										}
									}
								}
								else
								{
									UISync.OnUpdateFaild(delegate(bool withRetry, bool isSilence)
									{
										if (withRetry)
										{
											if (!isSilence)
											{
												UISync.OnStageChange(Stage.UpdateSource);
											}
											DoRealPatcher();
										}
									});
								}
							});
						});
					}
					else
					{
						OnPatchCompleted(new string[1] { FirPatchCompleteCode.PatchExitByQuit });
					}
				});
				return;
			}
			// Optional update: the same steps as the forced path, but it downloads only when the
			// install folder is missing or incomplete.
			UISync.OnNotForceUpdate(delegate(int id)
			{
				if (id == 65540)
				{
					string patchDir = Path.Combine(PersistentDataPath.GetRootPath(), "files/patching", (version.version - 9999).ToString());
					if (!Directory.Exists(patchDir) || PatchHelper.IsPatchIncomplete(patchDir))
					{
						UISync.OnStageChange(Stage.UpdateSource);
						OnlineAssetMgr.InitPatchVersion((uint)version.latest, delegate
						{
							PatchHelper.DownloadVersionData(OnlineAssetMgr.Forestall("patching_" + version.version + "/version.data"), AssetLoadCtrlLib.OverrideVersionValue(), (int)version.version, delegate(bool s)
							{
								if (s)
								{
									string extension = "";
									PatchVersionData versionData = PatchHelper.ReadVersionData(OnlineAssetMgr.Forestall("patching_" + version.version + "/version.data"));
									if (versionData != null && !string.IsNullOrEmpty(versionData.Extension(ABundlePath.PlatformString)))
									{
										extension = versionData.Extension(ABundlePath.PlatformString);
									}
									else
									{
										StreamReader streamReader = new StreamReader(new FileStream(OnlineAssetMgr.Forestall("patching_" + version.version + "/extension.data").relPath, FileMode.Open));
										string extensionText = streamReader.ReadToEnd();
										streamReader.Close();
										if (!string.IsNullOrEmpty(extensionText))
										{
											extension = extensionText;
										}
									}
									string versionDir = Path.Combine(PersistentDataPath.GetRootPath(), "files/patching", version.version.ToString());
									List<string> list = new List<string> { "china" };
									bool useRegionPatch = !string.IsNullOrEmpty(extension) && list.Contains(extension);
									bool dirMissing = !Directory.Exists(patchDir);
									bool isEmpty = dirMissing;
									if (!isEmpty)
									{
										isEmpty = Directory.GetFiles(patchDir, "*", SearchOption.AllDirectories).Length == 0;
									}
									if (isEmpty)
									{
										if (dirMissing)
										{
											Directory.CreateDirectory(patchDir);
										}
										if (useRegionPatch)
										{
											// success: false here, where the forced path passes
											// true.
											PatchHelper.InstallPatch(patchDir, success: false, UISync);
										}
										else
										{
											PatchHelper.InstallPatchFrom(versionDir, patchDir, success: false, UISync);
										}
									}
									else if (useRegionPatch)
									{
										string diffName = PatchHelper.ReadDiffName(OnlineAssetMgr.Forestall("patching_" + version.version + "/version.data").relPath);
										if (diffName == null)
										{
											diffName = Path.GetRandomFileName();
										}
										string diffDir = Path.Combine(PersistentDataPath.GetRootPath(), "files/patching/diff", version.version.ToString(), diffName);
										if (Directory.Exists(diffDir) || PatchHelper.DownloadDiffPart(OnlineAssetMgr.Forestall("patching_" + version.version + "/part.enc")))
										{
											PatchHelper.PrepareDiff(patchDir, diffDir);
											PatchHelper.ApplyDiff(patchDir, diffDir);
											PatchHelper.InstallPatch(patchDir, success: false, UISync);
										}
										else
										{
											UISync.OnUpdateFaild(delegate(bool withRetry, bool isSilence)
											{
												if (withRetry)
												{
													if (!isSilence)
													{
														UISync.OnStageChange(Stage.UpdateSource);
													}
													DoRealPatcher();
												}
											});
										}
									}
									else if (PatchHelper.IsPatchIncomplete(patchDir) && !Directory.Exists(versionDir))
									{
										string diffName = PatchHelper.ReadDiffName(OnlineAssetMgr.Forestall("patching_" + version.version + "/version.data").relPath);
										if (diffName == null)
										{
											diffName = Path.GetRandomFileName();
										}
										string diffDir = Path.Combine(PersistentDataPath.GetRootPath(), "files/patching/diff", version.version.ToString(), diffName);
										if (Directory.Exists(diffDir))
										{
											PatchHelper.PrepareDiff(patchDir, diffDir);
											PatchHelper.ApplyDiff(patchDir, diffDir);
											PatchHelper.InstallPatchFrom(diffDir, patchDir, success: false, UISync);
										}
										else
										{
											UISync.OnUpdateFaild(delegate(bool withRetry, bool isSilence)
											{
												if (withRetry)
												{
													if (!isSilence)
													{
														UISync.OnStageChange(Stage.UpdateSource);
													}
													DoRealPatcher();
												}
											});
										}
									}
								}
								else
								{
									UISync.OnUpdateFaild(delegate(bool withRetry, bool isSilence)
									{
										if (withRetry)
										{
											if (!isSilence)
											{
												UISync.OnStageChange(Stage.UpdateSource);
											}
											DoRealPatcher();
										}
									});
								}
							});
						});
					}
					else
					{
						// A complete install is already there, so finish as PatchDowned.
						OnPatchCompleted(new string[1] { FirPatchCompleteCode.PatchDowned });
					}
				}
				else
				{
					// Any id other than 65540 cancels with PatchCancel.
					OnPatchCompleted(new string[1] { FirPatchCompleteCode.PatchCancel });
				}
			});
		}
	}
}
