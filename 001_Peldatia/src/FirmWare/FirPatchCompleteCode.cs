/*
 * The patch flow reports its outcome as one of these strings, so a caller matching on a code must
 * use the exact spelling.
 */
namespace Peldatia.FirmWare
{
    /// <summary>
    /// First value of the args the patch flow finishes with.
    /// </summary>
    public static class FirPatchCompleteCode
    {
        /// <summary>
        /// Each value is its constant's own name via nameof, so renaming a constant also changes
        /// the string it carries.
        /// </summary>
        public const string HasDonePatch = nameof(HasDonePatch);
        public const string UpdateSucc = nameof(UpdateSucc);
        public const string PatchDowned = nameof(PatchDowned);
        public const string PatchCancel = nameof(PatchCancel);
        public const string PatchExitByQuit = nameof(PatchExitByQuit);
        public const string NoPatcherValid = nameof(NoPatcherValid);
        public const string PackageOutDate = nameof(PackageOutDate);
        public const string NeedRestart = nameof(NeedRestart);
        public const string OtherError = nameof(OtherError);
    }
}
