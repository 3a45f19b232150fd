/*
 * Patient rows with lazily parsed views and static queries. The status_change and fight strings
 * are parsed on first read and cached per row. GetSpecialPatients scans the whole table once for
 * Special patients and keeps their ids in a static array, which GetSpecialPatientsByScene filters
 * by scene. GetEmotionMultiple maps a pressure value to an index through thresholds from
 * tGlobal.GetPor20222, then returns that entry of the patient's emotionMultiple.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Peldatia.Game.Tables
{
    [System.Serializable]
    public class tPatientSc:ScTable
    {
        public tPatient[] items;
    }
    
    /// <summary>
    /// 病人表
    /// </summary>
    [System.Serializable]
    public class tPatient : TableItem<tPatient>
    {
        public uint name; // 名字
        public uint desc; // 描述
        public string icon; // 头像
        public eCharacterType character_type; // 人物形象类型
        public EPatientType patient_type; // 病人类型 特殊病人 普通病人 黑化病人
        public uint patientPrefabId; // 预制体id
        public ERankLevel rank; // 病人等级
        public uint scene; // 病人来自场景
        public uint rate; // 生成概率
        public uint[] in_income; // 进入时收到的金钱
        public int out_time; // 治疗时间
        public uint[] out_income; // 治疗后收到的收入/罚款
        public string status_change; // 状态切换
        [NonSerialized]
        private int[][] _status_change;

        public int[][] GetStatus_change
        {
            get
            {
                // Parsed once per row; [NonSerialized] keeps the cache out of serialization, so
                // only the string form is stored.
                if (_status_change == null)
                {
                    _status_change = status_change.ToObject<int[][]>();
                }

                return _status_change;
            }
        }
        
        public long pressureValue; // 压力系数
        public long hp; // 血量
        public long damage; // 伤害值
        public long attack_range; // 攻击范围
        public long speed; // 移动速度
        public long runSpeed; // 跑路速度
        public string fight;
        
        [NonSerialized]
        private Dictionary<Attributes, long[]> _fight;
        public Dictionary<Attributes, long[]> GetFight
        {
            get
            {
                if (_fight is null)
                {
                    _fight  = fight.ToObject<Dictionary<Attributes, long[]>>();
                }
                return _fight;
            }
        }
        public int[] emotionMultiple; // 情绪乘法
        
        /// <summary>
        /// One threshold array shared by all patients, built on the first GetEmotionMultiple call
        /// and reused afterwards.
        /// </summary>
        [NonSerialized]
        private static float[] _pressureArr;
        
        public long bonus; // 完成治疗奖励
        
        public string statusHeadIcon; // 病人状态提示图标
        public string statusImage;    // 状态切换img
        
        ///////////////////////以下通过程序生成///////////////////////
        private static uint[] _specialPatients;   // 特殊病人列表
        public static uint[] GetSpecialPatients
        {
            get
            {
                // Built on first read from every row and not rebuilt afterwards. The getter
                // returns an array, which is empty when no row is Special.
                if (_specialPatients == null)
                {
                    List<uint> lists = new List<uint>();
                    foreach (var pat in Table<tPatient>.TableValues)
                    {
                        if (pat.patient_type == EPatientType.Special)
                        {
                            lists.Add(pat.id);
                        }
                    }
                    _specialPatients = lists.ToArray();
                }

                return _specialPatients;
            }
        }
        
        /// <summary>
        /// 根据场景Id获取特殊病人
        /// </summary>
        /// <param name="sceneId"></param>
        /// <returns></returns>
        public static uint[] GetSpecialPatientsByScene(uint sceneId)
        {
            if (GetSpecialPatients is null)
            {
                return null;
            }

            List<uint> lists = new List<uint>();
            foreach (var patientId in GetSpecialPatients)
            {
                // Each id is looked up again to read its scene. The result is a new array on each
                // call, empty when the scene has no special patients.
                var pat = Table<tPatient>.FindItemByID(patientId);
                if (pat.scene == sceneId)
                {
                    lists.Add(patientId);
                }
            }

            return lists.ToArray();
        }

        public static int GetEmotionMultiple(tPatient patient,float pressure)
        {
            if (_pressureArr is null)
            {
                // The integer thresholds are converted to float once, so they compare directly
                // with pressure.
                _pressureArr = tGlobal.GetPor20222().intArrValue.Select(x => x * 1f).ToArray();
            }

            // If pressure is below every threshold, the last index is kept. emotionMultiple
            // therefore needs at least as many entries as there are thresholds.
            var index = _pressureArr.Length - 1;
            // The first threshold that pressure reaches wins, so thresholds are meant to run from
            // high to low. For example, [80,50,20] gives index 0 for 90, 1 for 60, 2 for 20, and 2
            // for 10.
            for (int i = 0; i < _pressureArr.Length; i++)
            {
                if (pressure >= _pressureArr[i])
                {
                    index = i;
                    break;
                }
            }
            return patient.emotionMultiple[index];
        }
    }
}
