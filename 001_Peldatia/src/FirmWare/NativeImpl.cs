/*
 * Base native-platform bridge: NativeMgr creates it when no platform subclass applies, and
 * subclasses override the virtual members. The defaults answer at once, inside the caller's call.
 * Stubs do nothing, logins and real-name checks succeed, device queries read Unity's SystemInfo,
 * Screen and Application, and save data lives in PlayerPrefs. Init should run first to store the
 * pause callbacks and build defaultResult.
 */
using Peldatia.FirmWare.AF;
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Peldatia.FirmWare
{
	public class NativeImpl
	{
		public CloubParams cloubParams;

		public string facebookUrl = "https://www.facebook.com/";

		public string lineUrl = "";

		public bool serviceStatus;

		public string information;

		public Action<NativeCallbackObject> adCallback;

		public NativeCallbackObject defaultResult;

		/// <summary>
		/// Stored real-name completion; RealNameCheckCallBack runs it once and ClearRealNameEvent
		/// drops it.
		/// </summary>
		private Action _onRealNameFinish;

		public float ecpm;

		public int isReward;

		protected Action _onPauseGame;

		protected Action _onResumeGame;

		protected Action<bool> _onPauseChange;

		/// <summary>
		/// Event name that WxNewUserEvent holds back while LambdaGateway is off; TrackUserProperty
		/// replays it later.
		/// </summary>
		private string _newUserTag;

		private bool _newUser;

		protected Dictionary<string, object> _userSuperProperty;

		public bool supportShortCut;

		public SDKEventAdaptor aDAdaptor
		{
			get;
			protected set;
		}

		public virtual LoginPlatform[] LoginPlatorm
		{
			get;
			protected set;
		}

		public string _openId
		{
			get;
			protected set;
		}

		/// <summary>
		/// Must run before defaultResult is read, which stays null until then.
		/// </summary>
		public virtual void Init(Action onGamePause, Action onGameResume, Action<bool> pauseChange)
		{
			_onPauseGame = onGamePause;
			_onResumeGame = onGameResume;
			_onPauseChange = pauseChange;
			defaultResult = new NativeCallbackObject
			{
				errorCode = 0,
				msg = ""
			};
		}

		public virtual NativeTag GetNativeTag()
		{
			return NativeTag.Inner;
		}

		[Obsolete("物业旧接口，不使用了")]
		public virtual ESubIapType GetSubIapType()
		{
			return ESubIapType.None;
		}

		/// <summary>
		/// Succeeds at once for any platform, with an empty third argument.
		/// </summary>
		public virtual void Login(LoginPlatform platform, Action<LoginPlatform, bool, string> result)
		{
			result(platform, arg2: true, "");
		}

		public virtual void InitPay(KeyValuePair<string, string>[] keyValuePairs, Action<Dictionary<string, string>> initCallback)
		{
		}

		public virtual void Pay(string iapId, int money, Action<NativeCallbackObject> result, string productName = "")
		{
		}

		public virtual bool RechargeConfirm(float moneyCent)
		{
			return true;
		}

		public virtual void RechargeRecord(float moneyCent)
		{
		}

		public virtual void QueryOrder(Action<bool, (string, string)[]> orders)
		{
		}

		public virtual void EndOrder(string orderId, string itemId, int price)
		{
		}

		public virtual void PlayAdvertising(int adType, string adCfg, string callbackObjectName, string bussinessId)
		{
		}

		public virtual void PlayBannerAd(bool show)
		{
		}

		public virtual void SetEventChannel(string channelName)
		{
		}

		public virtual void BusinessEvent(string current)
		{
		}

		public virtual void BusinessEvent(string eventName, string eventVal)
		{
		}

		public virtual void TimeEvent(string eventName)
		{
		}

		/// <summary>
		/// While LambdaGateway.Enable is false only the latest name is kept; a later call
		/// overwrites it.
		/// </summary>
		public void WxNewUserEvent(string eventName)
		{
			if (!LambdaGateway.Enable)
			{
				_newUserTag = eventName;
			}
			else
			{
				LogWxNewUserEvent(eventName);
			}
		}

		protected virtual void LogWxNewUserEvent(string eventName)
		{
		}

		public virtual void LogWxMailiangEvent(string eventName)
		{
		}

		/// <summary>
		/// Overwrites an existing key instead of letting Add throw on a duplicate.
		/// </summary>
		public void SetUserSuperProperty(string property, object value)
		{
			if (_userSuperProperty.ContainsKey(property))
			{
				_userSuperProperty[property] = value;
			}
			else
			{
				_userSuperProperty.Add(property, value);
			}
		}

		/// <summary>
		/// Replays the held-back name, if any; it is not cleared, so each call logs it again.
		/// </summary>
		protected virtual void TrackUserProperty()
		{
			if (!string.IsNullOrEmpty(_newUserTag))
			{
				LogWxNewUserEvent(_newUserTag);
			}
		}

		public virtual void AfEvent(string name, Dictionary<string, string> values)
		{
		}

		/// <summary>
		/// Clears the field before the call, so the handler runs at most once even if it calls back
		/// in here.
		/// </summary>
		public void RealNameCheckCallBack()
		{
			if (_onRealNameFinish != null)
			{
				Action onRealNameFinish = _onRealNameFinish;
				_onRealNameFinish = null;
				onRealNameFinish();
			}
		}

		public void ClearRealNameEvent()
		{
			_onRealNameFinish = null;
		}

		public virtual bool UserIsCertification()
		{
			return true;
		}

		public virtual void ShowCertificationWindow()
		{
			Debug.LogError("ShowCertificationWindow 方法未被重写");
		}

		/// <summary>
		/// Runs the action at once, inside this call.
		/// </summary>
		public virtual void CheckRealName(Action action)
		{
			action();
		}

		/// <summary>
		/// False only for a certified user under 18; with the defaults here (certified, age 18) it
		/// is true.
		/// </summary>
		public virtual bool AgeCanPlay()
		{
			if (!UserIsCertification() || GetUserAge() >= 18)
			{
				return true;
			}
			return false;
		}

		public virtual int GetUserAge()
		{
			return 18;
		}

		public virtual string GetBrand()
		{
			return SystemInfo.deviceModel;
		}

		public virtual string GetDeviceName()
		{
			return SystemInfo.deviceModel;
		}

		public virtual string GetIsp()
		{
			return "";
		}

		public virtual string GetIMEI()
		{
			return "";
		}

		public virtual string GetIMSI()
		{
			return "";
		}

		/// <summary>
		/// Maps Unity's reachability to none, wifi or wwan, and any other value to an empty string.
		/// </summary>
		public virtual string GetNetworkType()
		{
			NetworkReachability internetReachability = Application.internetReachability;
			string result = internetReachability switch
			{
				NetworkReachability.NotReachable => "none", 
				NetworkReachability.ReachableViaLocalAreaNetwork => "wifi", 
				NetworkReachability.ReachableViaCarrierDataNetwork => "wwan", 
				_ => "", 
			};
			return result;
		}

		public virtual uint GetRSSI()
		{
			return 0u;
		}

		public virtual uint GetBatteryLevel()
		{
			return 0u;
		}

		public virtual string GetOperatingSystem()
		{
			return Application.platform.ToString();
		}

		/// <summary>
		/// Folds the dot-separated parts of SystemInfo.operatingSystem with VersionToInt; parts
		/// that are not plain integers count as 0.
		/// </summary>
		public virtual uint GetOSVersion()
		{
			return (uint)VersionToInt(SystemInfo.operatingSystem);
		}

		/// <summary>
		/// Exceptions from VersionToInt, such as one on a null string, give 0.
		/// </summary>
		public virtual uint GetAppVersion()
		{
			uint result = 0u;
			try
			{
				result = (uint)VersionToInt(Application.version);
				return result;
			}
			catch
			{
				return result;
			}
		}

		public int VersionToInt(string ver)
		{
			string[] parts = ver.Split('.');
			int value = 0;
			foreach (string s in parts)
			{
				value = value * 1000 + (int.TryParse(s, out var part) ? part : 0);
			}
			return value;
		}

		public virtual string GetAppVersionName()
		{
			return Application.version;
		}

		public virtual string GetCpuType()
		{
			return SystemInfo.processorType;
		}

		public virtual string GetMAC()
		{
			return "";
		}

		public virtual uint[] GetScreenSize()
		{
			return new uint[2]
			{
				(uint)Screen.width,
				(uint)Screen.height
			};
		}

		/// <summary>
		/// SystemInfo.systemMemorySize is in megabytes; all three memory queries return that same
		/// total.
		/// </summary>
		public virtual ulong GetTotalMemory()
		{
			return (ulong)SystemInfo.systemMemorySize;
		}

		public virtual ulong GetGameProcessTotalMemory()
		{
			return (ulong)SystemInfo.systemMemorySize;
		}

		public virtual ulong GetAvailMemory()
		{
			return (ulong)SystemInfo.systemMemorySize;
		}

		public virtual bool RestartGame()
		{
			return false;
		}

		/// <summary>
		/// Scales Unity's 0 to 1 brightness to 0..255 and truncates, so 0.5 gives 127.
		/// </summary>
		public virtual uint GetScreenBrightness()
		{
			return (uint)(Screen.brightness * 255f);
		}

		/// <summary>
		/// Inverse scale with no clamping: 128 sets about 0.502.
		/// </summary>
		public virtual bool SetScreenBrightness(int value)
		{
			Screen.brightness = value / 255f;
			return true;
		}

		public virtual bool OpenUrl(string url)
		{
			Application.OpenURL(url);
			return true;
		}

		public virtual bool SupportScore()
		{
			return false;
		}

		/// <summary>
		/// Offers a switch to a new base package; confirming opens
		/// PackageWebConfig.Data.changeBasePacketDumpUrl and exits. The text pair 62581/35110 is
		/// used when config data exists and the patch cache has an entry for the current patchFrom;
		/// otherwise the pair is 62582/35111.
		/// </summary>
		public virtual void DoScore(string title, string msg)
		{
			int patchFrom = 0;
			// Failures reading the version brief are ignored and leave patchFrom at 0.
			try
			{
				VersionBrief currentVersionBrief = VersionHelper.Brief;
				if (currentVersionBrief != null)
				{
					patchFrom = currentVersionBrief.patchFrom;
				}
			}
			catch
			{
			}
			PackageWebConfig data = PackageWebConfig.Data;
			// The cache key is "assets_0" plus patchFrom: 3 gives "assets_03" and 12 gives
			// "assets_012".
			bool hasPatchCache = AssetLoadCtrlLib.QueryPatchAssetCache("assets_0" + patchFrom.ToString(), 2u);
			int confirmTextId;
			int cancelTextId;
			if (data != null && hasPatchCache)
			{
				confirmTextId = 62581;
				cancelTextId = 35110;
			}
			else
			{
				confirmTextId = 62582;
				cancelTextId = 35111;
			}
			ShowConfirmDialogInfo showConfirmDialogInfo = new ShowConfirmDialogInfo();
			showConfirmDialogInfo.title = title;
			showConfirmDialogInfo.content = msg;
			showConfirmDialogInfo.showcancal = true;
			showConfirmDialogInfo.confirm = Language.GetText(confirmTextId);
			showConfirmDialogInfo.confirmCall = GameTimer.AddTimer(0f, 0, delegate
			{
				OpenUrl(data.changeBasePacketDumpUrl);
				NativeMgr.Exit();
			});
			showConfirmDialogInfo.cancel = Language.GetText(cancelTextId);
			ShowConfirmDialogInfo info = showConfirmDialogInfo;
			if (SingletonRoot.Root == null)
			{
				Application.OpenURL(data.changeBasePacketDumpUrl);
				NativeMgr.Exit();
			}
			else if (GameController.EntrySceneInited)
			{
				// Once the entry scene is up, the dialog opens on the current scene; nothing is
				// shown when there is no current scene.
				UISceneBase currScene = SceneManager.CurrScene;
				if (currScene != null)
				{
					UIPanelManager.ShowConfirmDialog(info, currScene);
				}
			}
			else
			{
				// Before the entry scene is set up, the first text pair is forced and the dialog
				// opens without a scene.
				info.confirm = Language.GetText(62581);
				info.confirmCall = GameTimer.AddTimer(0f, 0, delegate
				{
					Application.OpenURL(data.changeBasePacketDumpUrl);
					NativeMgr.Exit();
				});
				info.cancel = Language.GetText(35110);
				UIPanelManager.ShowConfirmDialog(info);
			}
		}

		/// <summary>
		/// isDeleteData is passed on, but NativeMgr.Exit only calls Application.Quit.
		/// </summary>
		public virtual void QuiteGame(bool isDeleteData = false)
		{
			NativeMgr.Exit(isDeleteData);
		}

		/// <summary>
		/// Empty or null data fails with FAILED. Any other data replaces the single PlayerPrefs
		/// entry that GetRemoteData reads. ver is not stored, and the reported long is always 0.
		/// </summary>
		public virtual void SaveData(string data, string ver, Action<LocalCode, long> callback)
		{
			if (string.IsNullOrEmpty(data))
			{
				callback(LocalCode.FAILED, 0L);
			}
			else
			{
				PlayerPrefs.SetString("PLAYER_DATA", data);
				callback(LocalCode.SUCCESS, 0L);
			}
		}

		/// <summary>
		/// With nothing saved, PlayerPrefs.GetString returns an empty string, and this is still
		/// reported as SUCCESS.
		/// </summary>
		public virtual void GetRemoteData(Action<LocalCode, RemoteMsg> onResult)
		{
			RemoteMsg arg = new RemoteMsg(PlayerPrefs.GetString("PLAYER_DATA"), "", 0L);
			onResult(LocalCode.SUCCESS, arg);
		}

		public virtual void DeleteRemoteData(Action<bool> onFinish)
		{
		}

		public virtual void GetExchangeState(Action<bool> action)
		{
		}

		/// <summary>
		/// In this base class every input, empty or not, is answered with 65544 (INVALID_ARG) and
		/// the invalid-code text.
		/// </summary>
		public virtual void ExchangeCode(string code, Action<int, string> callback)
		{
			if (string.IsNullOrEmpty(code))
			{
				callback(65544, Language.GetText(Language.InvalidExchangeCode));
				return;
			}
			string text = code.Trim();
			if (text.Length < 8 && text.Length > 10)
			{
				callback(65544, Language.GetText(Language.InvalidExchangeCode));
			}
			else
			{
				callback(65544, Language.GetText(Language.InvalidExchangeCode));
			}
		}

		public virtual void OpenQQ()
		{
		}

		public virtual void ShowKeyboard(Action<string> onValueChange, Action onKeybroadHide)
		{
		}

		public virtual void HideKeyBoard()
		{
		}

		public virtual void CheckText(string txt, Action onFail, Action<string> onComplete)
		{
		}

		public virtual bool ShareAppMessage()
		{
			return false;
		}

		/// <summary>
		/// Recording is not supported here: the callback, if any, gets 65540 (CANT_MOVE) and null.
		/// </summary>
		public virtual void StartRecord(Action<int, string> callback = null, Action<string> timeoutCallback = null)
		{
			if (callback != null)
			{
				callback(65540, null);
			}
		}

		public virtual void StopRecord(Action<int, string> callback)
		{
			if (callback != null)
			{
				callback(65540, null);
			}
		}

		public virtual void ShareRecord(string title, string content, string videoPath, Action<int, string> callback)
		{
			if (callback != null)
			{
				callback(65540, null);
			}
		}

		public virtual bool RecordingEnd()
		{
			return false;
		}

		public virtual void AddShortCut(Action onFinish)
		{
		}

		/// <summary>
		/// Always reports that no shortcut exists.
		/// </summary>
		public virtual void CheckShortCut(Action<bool> isShortCut)
		{
			isShortCut(obj: false);
		}

		public virtual void PullMailList(Action<LocalCode, List<PeldatiaMail>> onResult)
		{
		}

		public virtual void SetMailReaded(int mailId)
		{
		}

		public virtual void SetMailRecived(int mailId, Action<LocalCode> result)
		{
		}

		public virtual void DeteleMail(int mailId)
		{
		}

		/// <summary>
		/// Pausing uploads the fault log; resuming does nothing here.
		/// </summary>
		public virtual void OnPauseChange(bool value)
		{
			if (value)
			{
				PlayerLog.UploadFaultLog();
			}
		}
	}
}
