/*
 * Builds a prop prefab path, e.g. "Chair" becomes "Model/Prop/Prefab/Chair.prefab".
 */
namespace Peldatia.Game
{
    public class AssetPath
    {
        public static string CombinePropPath(string assetName)
        {
            return $"Model/Prop/Prefab/{assetName}.prefab";
        }
    }
}
