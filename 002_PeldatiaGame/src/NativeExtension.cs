/*
 * Wraps rewarded ads. It logs analytics, skips the ad when the GM switch or a free-ad item allows
 * it, and otherwise plays the ad and reports the reward through the callback at most once.
 */
using System;
using Peldatia.FirmWare;

namespace Peldatia.Game
{
    public static class NativeExtension
    {
        /// <summary>
        /// Static and reset by each new call; it links a Finished result to the Close that follows
        /// it.
        /// </summary>
        private static bool _rewarded = false;

        /// <summary>
        /// The callback gets true only after a rewarded Finished followed by Close, or at once
        /// when ads are bypassed. A load failure gives false, and quitting early never calls it.
        /// </summary>
        public static void PlayRewardAd(string businessId, string businessName, Action<bool> callback)
        {
            _rewarded = false;
            GameAnalytics.NewBusinessEvent("click_button", "{\"view_reason\":\"" + businessName + "\"}");
            if(GMController.IsGmAdOff || HasFreeAd())
            {
                // The bypass fills in the default result as a finished reward and counts the view,
                // then answers true synchronously.
                NativeMgr.Current.defaultResult.adResult = ADResult.AD_Reward_Finished;
                GamePlayer.MainPlayer.AddAdTimes();
                callback?.Invoke(true);
                ULogger.Log(0, "免除广告，跳过广告");
                return;
            }

            // Finished only sets the flag; the reward is granted when Close arrives.
            NativeMgr.PlayAD(ADType.RewardAD, businessId, businessName,0, result => {
                   
                if (result.adResult == ADResult.AD_Reward_Finished)
                {
                    _rewarded = true;
                }
                else if (result.adResult == ADResult.AD_Reward_Close)
                {
                    if (_rewarded)
                    {
                        GamePlayer.MainPlayer.AddAdTimes();
                        GameAnalytics.NewBusinessEvent("advertisement", "{\"adv_watch\":\"" + businessName + "\",\"adv_on\":\"正常完成\"}");
                        callback?.Invoke(_rewarded);
                        // Nulling the captured callback stops any later result of the same ad from
                        // answering again.
                        callback = null;
                        ULogger.Log(0, "播放广告结果:{0}", result.adResult);
                    }
                    else
                    {
                        GameAnalytics.NewBusinessEvent("advertisement", "{\"adv_watch\":\"" + businessName + "\",\"adv_on\":\"中途退出\"}");
                    }
                }
                else if (result.adResult == ADResult.AD_Reward_Failed)
                {
                    Tips.ShowTips((50).ToWords());
                    callback?.Invoke(false);
                    callback = null;
                }
            
            });
        }

        public static bool HasFreeAd()
        {
            // True while the player holds at least one of bag item 100.
            return BagController.GetItemCount(100) > 0;
        }

    }
}
