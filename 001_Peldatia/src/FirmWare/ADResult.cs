/*
 * Names the outcomes of an ad: none, or a reward ad's finish, click, failure, start or close.
 */
namespace Peldatia.FirmWare
{
    /// <summary>
    /// 广告结果
    /// </summary>
    public enum ADResult
    {
        None,
        AD_Reward_Finished,
        AD_Reward_Clicked,
        AD_Reward_Failed,
        AD_Reward_Start,
        AD_Reward_Close
    }
}
