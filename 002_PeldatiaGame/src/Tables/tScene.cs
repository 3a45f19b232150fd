/*
 * Scene rows with lazily parsed maps and static helpers. PatientNumDic and InitDic parse their
 * strings on first read and cache them per row, and GetPatientNum reads the first of these.
 * NextScene steps through TableValues to find the following row. GetOfflineProfit picks a profit
 * tier by bed count. GetBedLimitInScene sums tRegion.GetBedLimitInRegion over the scene's regions.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Peldatia.Game.Tables
{
    [System.Serializable]
    public class tSceneSc:ScTable
    {
        public tScene[] items;
    }
    
    /// <summary>
    /// 园表
    /// </summary>
    [System.Serializable]
    public class tScene : TableItem<tScene>
    {
        public uint name; // 园名称
        public uint desc; // 园描述
        public int order;
        public uint[] region_list; // 园包含建筑区id
        public int cure_need; // 治愈病人数量需求
        public long offline_time; // 最大离线收益时间
        public long[] offlineProfitGear; // 离线收益针对床位数的档位
        public long[] offlineProfit; // 离线收益
        public long offlineDeficit;
        public string scene_name;       //对应的场景物体名称
        public string picture; // 医院icon
        public string picture1; // 医院icon灰度
        public int bus_come; // 救护车来的间隔
        public long start_time; // 救护车来馈赠
        public long bonus; // 解锁所需的bonus
        public string patientNum; // 清理波次的场景病人
        [NonSerialized]
        private Dictionary<uint, uint> _patientNumDic;

        public Dictionary<uint, uint> PatientNumDic
        {
            get
            {
                if (_patientNumDic is null)
                {
                     _patientNumDic = patientNum.ToObject<Dictionary<uint, uint>>();
                }

                return _patientNumDic;
            }
        }
        /// <summary>
        /// 根据波次返回场景生成病人数量
        /// </summary>
        /// <param name="sceneId"></param>
        /// <param name="wave"></param>
        /// <returns></returns>
        public static uint GetPatientNum(uint sceneId,uint wave)
        {
            var scene = Table<tScene>.FindItemByID(sceneId);

            // A wave with no entry yields 0 patients.
            if (scene.PatientNumDic.ContainsKey(wave))
            {
                return  scene.PatientNumDic[wave];
            }

            return 0;
        }
        public string policeCar; // 警车
        public string bus; // 救护车
        public string adBus; // 广告车
        public int patrolTime; //巡逻间隔时间
        public string init; // 初始化

        [NonSerialized]
        private Dictionary<uint, long> _initDic;

        public Dictionary<uint, long> InitDic
        {
            get
            {
                if (_initDic is null)
                {
                    _initDic = init.ToObject<Dictionary<uint, long>>();
                }

                return _initDic;
            }
        }
        // 场景模型
        public string[] staticBuilding;
        
        // 初始化的视角
        public float[] view;
        
        // 固有NPC
        public uint[] defaultPatient;

        public string detailTexture;

        /// <summary>
        /// 获取下一个场景
        /// </summary>
        /// <param name="sceneId"></param>
        /// <returns></returns>
        public static tScene NextScene(uint sceneId)
        {
            var index = 0;
            // The position is counted in TableValues order and then passed to At, so both must
            // follow the same order; sceneId is expected to be present.
            foreach (var tScene in Table<tScene>.TableValues)
            {
                if (tScene.id == sceneId)
                {
                    break;
                }

                index++;
            }

            // The last scene has no successor and yields null. With 3 scenes, index 2 returns null
            // and index 1 returns At(2).
            if (index == Table<tScene>.Count-1)
            {
                return null;
            }
            return Table<tScene>.At(index+1);
        }
        /// <summary>
        /// 收益离线方式
        /// </summary>
        /// <param name="sceneId"></param>
        /// <param name="bedCount"></param>
        /// <returns></returns>
        public static long GetOfflineProfit(uint sceneId, long bedCount)
        {
            int index = 0;
            var size1 = Table<tScene>.FindItemByID(sceneId).offlineProfitGear;
            var size2 = Table<tScene>.FindItemByID(sceneId).offlineProfit;
            // Empty or mismatched gear and profit arrays give 0 profit rather than an index error.
            if (size1.Length==0||size2.Length==0)
            {
                return 0;
            }
            if (size1.Length!=size2.Length)
            {
                return 0;
            }

            // Gears are read as ascending lower bounds: index moves to each gear that bedCount
            // reaches and stops at the first gear it does not reach. Gears [0,10,30] with profits
            // [100,200,500] give 200 for 15 beds and 500 for 40. Below the first gear, index stays
            // 0 and profit[0] is returned.
            for (int i = 0; i < size1.Length; i++)
            {
                if (bedCount < size1[i])
                {
                    break;
                }
                index = i;
            }
            return size2[index];
        }
        /// <summary>
        /// 获取床位达标值
        /// </summary>
        /// <param name="sceneId"></param>
        /// <returns></returns>
        public static long GetBedLimitInScene(uint sceneId)
        {
            long count = 0;
            var sceneConfig = Table<tScene>.FindItemByID(sceneId);
            foreach (var regionId in sceneConfig.region_list)
            {
                // Each region is counted with this scene id, so furniture levels are taken for
                // this scene.
                count += tRegion.GetBedLimitInRegion(sceneId, regionId);
            }

            return count;
        }
    }
}
