namespace Peldatia.Game
{
    /// <summary>
    /// Target values for item red point matchers. RedPointSample's matcher waits for Tutorial,
    /// the target 5 that its sample value is logged against.
    /// </summary>
    public enum RedPointItemType : uint
    {
        Tutorial = 5,
    }
}
