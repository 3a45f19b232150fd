namespace Peldatia.Fsm
{
    /// <summary>
    /// Matcher index of a red point path; Common is the first matcher, index 0.
    /// </summary>
    public enum RedPointType
    {
        Common = 0,
    }

    /// <summary>
    /// Second index of a red point path, naming the type of the value checked; IntType is 0.
    /// </summary>
    public enum DataTypeDefine
    {
        IntType = 0,
    }
}
