namespace Peldatia.Framework
{
    /// <summary>
    /// Asset paths of maps: each map is the scene asset named after it under Scenes.
    /// </summary>
    public static class AssetPathProxy
    {
        public static string GetMapPath(string mapName) => $"Scenes/{mapName}.unity";
    }
}
