namespace Peldatia.FirmWare.AF
{
    /// <summary>
    /// Sub-kind of in-app purchase of the old property interface.
    /// </summary>
    public enum ESubIapType
    {
        None
    }
}
