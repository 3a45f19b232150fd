/*
 * Names four ad kinds: RewardAD, FullScreenAd, InterAd and BannerAd.
 */
namespace Peldatia.FirmWare
{
    /// <summary>
    /// 广告类型
    /// </summary>
    public enum ADType
    {
        RewardAD,
        FullScreenAd,
        InterAd,
        BannerAd
    }
}
