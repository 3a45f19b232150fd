namespace Peldatia.Builder
{
    /// <summary>
    /// Draw layers of effects; the name doubles as the sorting layer name and the value as the
    /// GameObject layer.
    /// </summary>
    public enum DrawLayer
    {
        eBattle,
    }
}
