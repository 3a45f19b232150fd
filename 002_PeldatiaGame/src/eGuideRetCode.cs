namespace Peldatia.Game
{
    /// <summary>
    /// Codes a guide step reports when it ends; they share LocalCode's numbers (0 succeeded,
    /// 65561 the group's event is not complete yet, as the steps that pass raw codes use).
    /// AlreadyDone ends a step of a group that is already in the finished set.
    /// </summary>
    public enum eGuideRetCode
    {
        Success = 0,
        ConditionNotMeet = 65561,
        AlreadyDone = 65563,
    }
}
