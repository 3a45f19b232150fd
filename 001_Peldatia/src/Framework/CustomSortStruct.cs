namespace Peldatia.Framework
{
    /// <summary>
    /// source is typed object, so a value type stored there is boxed.
    /// </summary>
    public struct CustomSortStruct
    {
        public ulong uuid;
        /// <summary>
        /// 在这个自定义物体排序结构中，排序的依据
        /// </summary>
        public uint index;

        /// <summary>
        /// 原始的对象
        /// </summary>
        public object source;
    }
}
