using System;

namespace Peldatia.Game
{   
    /// <summary>
    /// Every table row has a uint id, which is the key used for lookup.
    /// </summary>
    [Serializable]
    public abstract class TableItem
    {
        public uint id;
    }
}
