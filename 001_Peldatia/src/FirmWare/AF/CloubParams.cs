namespace Peldatia.FirmWare.AF
{
    /// <summary>
    /// Cloud parameters the platform SDK hands over at start: the key that encrypts saves and the
    /// GM switch.
    /// </summary>
    public class CloubParams
    {
        public string dataKey;

        public bool gm;
    }
}
