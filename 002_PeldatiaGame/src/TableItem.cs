using System;
using System.Collections.Generic;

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

    /// <summary>
    /// Base of a row type that is looked up by its own name (tGlobal.FindItemByID(...)); the
    /// lookups read the loaded Table&lt;T&gt; of that row type.
    /// </summary>
    [Serializable]
    public abstract class TableItem<T> : TableItem where T : TableItem<T>
    {
        public static IEnumerable<T> TableValues => Table<T>.TableValues;

        public static T FindItemByID(uint itemId) => Table<T>.FindItemByID(itemId);

        public static T[] FinItemsByMatch(Dictionary<string, long> matchs) => Table<T>.FinItemsByMatch(matchs);

        public static T[] FinItemsByMatch(string keyName, long value) => Table<T>.FinItemsByMatch(keyName, value);
    }
}
