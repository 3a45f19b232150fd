namespace Peldatia.Base
{
    /// <summary>
    /// 资源来源
    /// </summary>
    public enum AssetFrom
    {
        /// <summary>
        /// Selects, per asset kind, whether assets are loaded from Resources or from asset bundles.
        /// </summary>
        Resource,   //直接从Resource合并Assets/InternalFiles/Resources文件夹加载
        Bundle      //指AB包
    }
}
