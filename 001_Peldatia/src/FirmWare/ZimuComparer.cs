using System.Collections.Generic;
using UnityEngine;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// Orders the splash frames by name: a shorter name first, then letter by letter, so "f2" comes
    /// before "f10".
    /// </summary>
    public class ZimuComparer : IComparer<Texture2D>
    {
        public int Compare(Texture2D x, Texture2D y)
        {
            int byLength = x.name.Length.CompareTo(y.name.Length);
            return byLength != 0 ? byLength : string.CompareOrdinal(x.name, y.name);
        }
    }
}
