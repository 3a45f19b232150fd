namespace Peldatia.Base
{
    /// <summary>
    /// Asset folders and the path of an asset in one: root/name.prefab, as the effect prefabs
    /// under Effect/Prefabs are named.
    /// </summary>
    public static class Assets
    {
        public const string FX_ROOT = "Effect/Prefabs";

        public static string GetAssetPath(string root, string name) => $"{root}/{name}.prefab";
    }
}
