namespace Peldatia.FirmWare.AF
{
    /// <summary>
    /// Gateway of the analytics SDK; events wait until it is enabled.
    /// </summary>
    public static class LambdaGateway
    {
        public static bool Enable { get; set; }
    }
}
