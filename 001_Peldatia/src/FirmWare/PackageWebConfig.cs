/*
 * Package-wide texts and switches parsed from JSON. The static constructor loads a local copy from
 * a built-in bundle, and SetData installs a remote copy. Data prefers the remote copy and falls
 * back to the local one.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Scripting;
namespace Peldatia.FirmWare
{
	[Serializable]
	[Preserve]
	public class PackageWebConfig
	{
		private static PackageWebConfig _remoteData;

		private static PackageWebConfig _localData;

		[Header("更换整包时提示对话框的标题")]
		public string changeBasePacketDialogTitle;

		[Header("更换整包时提示")]
		public string changeBasePacketDialogTips;

		[Header("更换整包时提示对话框的确认按钮文字内容")]
		public string changeBasePacketDialogConfirmText;

		[Header("更换整包的下载URL/应用商店URL")]
		public string changeBasePacketDumpUrl;

		[Header("断网/更新失败提示")]
		public string onNetStateBrokenDialogTittle;

		public string onNetStateBrokenDialogTips;

		public string onNetStateBrokenDialogConfirmText;

		public string UpdateDialogTitleText;

		public string onForceUpdateDialogTipsText;

		public string[] onForceUpdateDialogButtonText;

		public string onOptionalUpdateDialogTipsText;

		public string[] onOptionUpdateDialogButtonText;

		public string onNetStateCut2CarrierDialogTipsText;

		public string[] onNetStateCut2CarrierDialogButtonText;

		public string onUpdateFinshNeed2RebootDIalogTipsText;

		public string onUpdateFinshNeed2RebootDialogButtonText;

		[Header("检查更新时提示")]
		public string onCheckUpdateTips;

		[Header("更新过程中提示文本")]
		public string onUpdatingTips;

		[Header("默认提示文本")]
		public string loadingDefaultTips;

		public bool showRate;

		public bool showCircle;

		public string loginPageQualificationString;

		public string serviceAgentString;

		public int packetDownloadSwitch;

		public int isShowProcessSlider;

		/// <summary>
		/// SetData(null) brings Data back to the local copy.
		/// </summary>
		public static PackageWebConfig Data
		{
			get
			{
				if (_remoteData != null)
				{
					return _remoteData;
				}
				return _localData;
			}
		}

		/// <summary>
		/// Reports 65540 at once and loads nothing.
		/// </summary>
		public static void Init(Action<int> callback)
		{
			callback(65540);
		}

		/// <summary>
		/// Logs packetDownloadSwitch from whichever copy Data now returns. An exception, such as
		/// one when both copies are null, is only logged.
		/// </summary>
		internal static void SetData(PackageWebConfig data)
		{
			_remoteData = data;
			try
			{
				PlayerLog.Send("activate", Data.packetDownloadSwitch.ToString());
			}
			catch (Exception ex)
			{
				Debug.Log("sendFirstLog, ex: " + ex.Message);
			}
		}

		/// <summary>
		/// Runs on first use of any static member. If the asset cannot be loaded, the exception
		/// leaves the type unusable for the rest of the run. JsonUtility fills public fields by
		/// name and leaves missing ones at their defaults.
		/// </summary>
		static PackageWebConfig()
		{
			TextAsset textAsset = SimpleAsset.LoadFromAssetBundleOneStep<TextAsset>("base_data/server_ip/package_web.cfg", AssetGraph.builtInManifest, null, null);
			StreamReader streamReader = new StreamReader(new MemoryStream(textAsset.bytes));
			string text = streamReader.ReadToEnd();
			streamReader.Close();
			_localData = JsonUtility.FromJson<PackageWebConfig>(text);
		}
	}
}
