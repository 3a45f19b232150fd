/*
 * Defines skill table rows, each tied to a scene id with a cost and an effect type, and lists the
 * skills of one scene.
 */
using System;
using System.Collections.Generic;
using Peldatia.FirmWare;
using UnityEngine.Scripting;
namespace Peldatia.Game.Tables
{
    [Serializable]
    public class tSkillSc : ScTable
    {
        public tSkill[] items;
    }

    [Serializable]
    [Preserve]
    public class tSkill : TableItem
    {
        public uint scene; //场景ID
        public uint name; //技能名称
        public string icon; //技能图标
        public uint desc; //技能说明
        public uint costType; //消耗类型
        public long costAmount; //消耗数量
        public EffectType effectType; //效果类型
        public int[] parameter; //效果参数
        public uint effect; //技能释放特效(局外显示）
        public uint sound; //技能释放声音(局外显示）

        #region TABLE_EXTEND_CODE
        public static tSkill[] GetSceneSkill(uint sceneId)
        {
            // Filters on the scene column and returns the FinItemsByMatch result unchanged, so
            // callers handle an empty or null result.
            var cols = new Dictionary<string,long>();
            cols.Add("scene",sceneId);
            return Table<tSkill>.FinItemsByMatch(cols);
        }
        #endregion
    }

}
