/*
 * Plain data holders for ad callbacks: an eCPM value, and the reason, completion flag and seconds
 * reported on ad start, end or tap.
 */
namespace Peldatia.FirmWare
{
    public class ad_ecpm_Info
    {
        public float view_ecpm;
    }
    public class ad_end_Info
    {
        public string view_reason;
        public bool view_complete;//SDK提供参考值，开屏启动广告此字段返回值请忽略。
        public float ad_duration;//单位（s）
    }
    public class ad_start_Info
    {
        public string view_reason;
    }
    public class tap_ad_Info
    {
        public string view_reason;
    }
}
