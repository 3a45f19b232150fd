namespace Peldatia.Framework.Common
{
    /// <summary>
    /// Author ids that ULogger takes as its first argument.
    /// </summary>
    public static class ULogModule
    {
        public const int None = 0;
    }
}
