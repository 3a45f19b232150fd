namespace Peldatia.FirmWare.AF
{
    /// <summary>
    /// One mail of the platform mailbox.
    /// </summary>
    public class PeldatiaMail
    {
    }
}
