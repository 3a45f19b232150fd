/*
 * Three material quality levels from LOW to HI; SceneMgr.LoadScene takes one and passes it on to
 * scene setup.
 */
namespace Peldatia.Framework
{
    public enum MatQuality
    {
        LOW = 0,
        MID = 1,
        HI = 2,
    }
}
