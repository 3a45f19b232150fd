/*
 * Select condition rows; the select2 string is parsed by GetSelect2 into a jagged int array on
 * first call and cached per row.
 */
using System;
using Newtonsoft.Json;

namespace Peldatia.Game.Tables
{
    [System.Serializable]
    public class tSelectConditionSc:ScTable
    {
        public tSelectCondition[] items;
    }
    
    /// <summary>
    /// 选择条件表
    /// </summary>
    [System.Serializable]
    public class tSelectCondition : TableItem
    {
        public int selectType; // 选择器类型
        public int[] select1; // 选择器内容
        public string select2; // 满足条件
        [NonSerialized]
        private int[][] _select2;
        public int[][] GetSelect2()
        {
            // [NonSerialized] keeps the parsed cache out of storage, and later calls return the
            // same array.
            if (_select2==null)
            {
                _select2 = select2.ToObject<int[][]>();
            }
            
            return _select2;
        }
    }
}
