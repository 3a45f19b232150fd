using System;
using System.Security.Cryptography;
using System.Text;
using Peldatia.FirmWare.AF;
using UnityEngine;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// Native layer on Android, and under WebGLNativeImpl on the mini-game. No phone or mini-game SDK
    /// runs here, so it answers as a plain stand-in: a visitor login (on Android also Google, no real
    /// account) as an adult, every ad played to its end, every purchase unpaid, every text passed.
    /// </summary>
    internal class DefaultNativeImpl : NativeImpl
    {
        private const string OpenIdKey = "NATIVE_OPEN_ID";

        public DefaultNativeImpl()
        {
            // An Android phone's SDK offers a Google log-in beside the visitor one.
            LoginPlatorm = CommonUtility.IsAndroid ? new[] { LoginPlatform.Visitor, LoginPlatform.Google } : new[] { LoginPlatform.Visitor };
            serviceStatus = true;
        }

        /// <summary>
        /// The player id, the same for either platform, is made once and kept in PlayerPrefs; the
        /// save key is derived from it. The "1" message is what the game reads as a finished login.
        /// </summary>
        public override void Login(LoginPlatform platform, Action<LoginPlatform, bool, string> result)
        {
            string openId = PlayerPrefs.GetString(OpenIdKey, "");
            if (string.IsNullOrEmpty(openId))
            {
                openId = Guid.NewGuid().ToString("N");
                PlayerPrefs.SetString(OpenIdKey, openId);
            }
            _openId = openId;
            using (SHA256 sha = SHA256.Create())
            {
                cloubParams = new CloubParams
                {
                    dataKey = Convert.ToHexString(sha.ComputeHash(Encoding.UTF8.GetBytes(openId))).Substring(0, 32),
                    // The GM switch follows the project's own SystemSetting.EnableGM (off unless a
                    // settings/SystemSetting asset turns it on).
                    gm = Peldatia.Framework.SystemSetting.Instance.EnableGM
                };
            }
            result(platform, true, "1");
        }

        /// <summary>The cloud copy (kept by NativeImpl.SaveData under PLAYER_DATA) is deleted.</summary>
        public override void DeleteRemoteData(Action<bool> onFinish)
        {
            PlayerPrefs.DeleteKey("PLAYER_DATA");
            onFinish(true);
        }

        /// <summary>Plain text passes the moderation check unchanged.</summary>
        public override void CheckText(string txt, Action onFail, Action<string> onComplete)
        {
            onComplete(txt);
        }

        public override void PlayAdvertising(int adType, string adCfg, string callbackObjectName, string bussinessId)
        {
            adCallback?.Invoke(new NativeCallbackObject { adResult = ADResult.AD_Reward_Finished, businessId = bussinessId });
            adCallback?.Invoke(new NativeCallbackObject { adResult = ADResult.AD_Reward_Close, businessId = bussinessId });
        }

        /// <summary>Purchases answer unpaid; only a test's own call sets this to answer paid.</summary>
        internal static bool AnswerPaid;

        public override void Pay(string iapId, int money, Action<NativeCallbackObject> result, string productName = "")
        {
            result(new NativeCallbackObject
            {
                errorCode = (int)(AnswerPaid ? LocalCode.SUCCESS : LocalCode.CANCELED),
                msg = AnswerPaid ? "paid" : "unpaid",
                businessId = iapId,
                iapResult = AnswerPaid ? IapResult.Success : IapResult.Failed
            });
        }
    }
}
