/*
 * Holds one ad configuration row, and several of its fields are JSON strings that map a scene id
 * to a number. Each getter parses its string into a private dictionary on first use, caches it,
 * then looks up the caller's scene id. A missing entry gives 0, or -1 in GetAdExistTime. A cache
 * is parsed again only while it is still null, so once a parse yields a dictionary, later edits to
 * the string field are not seen. GetParameterD first checks the scene against parameterDValid,
 * then turns its float argument into a percentage and scans a threshold table.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Peldatia.Game.Tables
{
    /// <summary>
    /// 和广告相关的配置
    /// 表1
    /// </summary>
    [System.Serializable]
    public class tAD : TableItem
    {
        /// <summary>
        /// 广告名称
        /// </summary>
        public uint eventName;

        /// <summary>
        /// 广告描述
        /// </summary>
        public uint eventDesc;

        /// <summary>
        /// 文案
        /// </summary>
        public string messageBox;

        /// <summary>
        /// 文案颜色"#EC6F20"
        /// </summary>
        public string messageBoxColor;

        /// <summary>
        /// 气泡持续时间
        /// </summary>
        public long buffTime;

        /// <summary>
        /// buff 持续时间
        /// </summary>
        public long buffMaxTime;

        /// <summary>
        /// 冷却时间
        /// </summary>
        public long[] eventCD;

        /// <summary>
        /// 达到开启广告的场景
        /// </summary>
        public uint[] eventScene;

        /// <summary>
        /// 广告是否限制获取
        /// </summary>
        public long eventLimit;

        /// <summary>
        /// 卡池广告持续时间
        /// </summary>
        public string ADExist;


        /// <summary>
        /// Cache for ADExist, filled only by GetAdExistTime; NonSerialized keeps it out of
        /// serialized data.
        /// </summary>
        [System.NonSerialized]
        private Dictionary<uint, long> _adExist;

        /// <summary>
        /// 飞机动画type
        /// </summary>
        public eAdCarAnimType carAnimType;

        /// <summary>
        /// 飞机prefab
        /// </summary>
        public string carPrefab;
        /// <summary>
        /// 人动画prefab
        /// </summary>
        public string npcPrefab;

        /// <summary>
        /// 飞机入场移动路径
        /// </summary>
        public string carEntryPath;

        /// <summary>
        /// 飞机退场移动路径
        /// </summary>
        public string carExitPath;

        /// <summary>
        /// 人站位 这里使用的是插座点，可以挂对应的插座点上
        /// </summary>
        public string npcPos;

        /// <summary>
        /// 挂于插座点下的特效
        /// </summary>
        public string npcEffect;


        /// <summary>
        /// 广告小icon（图标）
        /// </summary>
        public string smallIcon;

        /// <summary>
        /// 广告大icon
        /// </summary>
        public string bigIcon;

        /// <summary>
        /// 奖励类型type
        /// </summary>
        public eAdRewardType rewardType;

        /// <summary>
        /// 奖励id
        /// </summary>
        public uint rewardId;

        /// <summary>
        /// 奖励道具生成个数
        /// </summary>
        public int[] eventReward1;

        /// <summary>
        /// 道具累计多次奖励个数
        /// </summary>
        public int bigRewardTimes;

        /// <summary>
        /// 累计多次奖励个数
        /// </summary>
        public int[] eventReward2;

        /// <summary>
        /// 奖励最少值,[0]表示该场景的最小值 [10]表示10个场景的最小值
        /// </summary>
        public string limitMin;
        /// <summary>
        /// 奖励最多值,[0]表示该场景上限 [10]表示10个场景的上限
        /// </summary>
        public string limitMax;

        /// <summary>
        /// Caches for limitMin and limitMax, filled on first read of LimitMinDic and LimitMaxDic.
        /// </summary>
        private Dictionary<uint, long> _limitMinDic;
        private Dictionary<uint, long> _limitMaxDic;

        /// <summary>
        /// Returns the parsed dictionary without checking it. If ToObject gives null, that null
        /// reaches the caller and the string is parsed again on the next read.
        /// </summary>
        public Dictionary<uint, long> LimitMinDic
        {
            get
            {
                if (_limitMinDic == null)
                {
                    _limitMinDic = JsonExtensions.ToObject<Dictionary<uint, long>>(limitMin);
                }
                return _limitMinDic;
            }
        }

        public Dictionary<uint, long> LimitMaxDic
        {
            get
            {
                if (_limitMaxDic == null)
                {
                    _limitMaxDic = JsonExtensions.ToObject<Dictionary<uint, long>>(limitMax);
                }
                return _limitMaxDic;
            }
        }

        /// <summary>
        /// 快速开启所需钻石数量
        /// </summary>
        public long ADCd;

        /// <summary>
        /// 冲红抽卡进度/商店兑换券数量
        /// </summary>
        public long store;

        /// <summary>
        /// 钻石抽卡打开广告UI的钻石数量
        /// </summary>
        public string diamond;

        [System.NonSerialized]
        private Dictionary<uint, long> _diamondDic;
        

        /// <summary>
        /// 钻石抽卡打开广告UI的钻石数量
        /// </summary>
        public string diamondAwards;

        [System.NonSerialized]
        private Dictionary<uint, long> _diamondAwardsDic;

        /// <summary>
        /// //小红包表
        /// </summary>
        public string diamondLimitMin;

        [System.NonSerialized]
        private Dictionary<uint, long> _diamondLimitMinDic;

        /// <summary>
        /// 钻石抽卡按钮icon_common/super_task_shortcut.prefab/Diamond
        /// </summary>
        public string diamondIcon;
        /// <summary>
        /// Parses diamond once, then returns the value for sceneId. If diamond parses to {3: 50},
        /// scene 3 gives 50, and scene 4 or an unparsed string gives 0.
        /// </summary>
        public long GetDiamond(uint sceneId)
        {
            if (_diamondDic == null)
            {
                _diamondDic = JsonExtensions.ToObject<Dictionary<uint, long>>(diamond);
            }

            // Covers ToObject yielding null, so an absent or unparsable diamond reads as 0 instead
            // of throwing.
            if (_diamondDic == null)
            {
                return 0;
            }
            if (_diamondDic.ContainsKey(sceneId))
            {
                return _diamondDic[sceneId];
            }
            return 0;
        }

        /// <summary>
        /// Follows the same lazy-parse, 0-on-miss pattern as GetDiamond, over diamondAwards.
        /// </summary>
        public long GetDiamondAwards(uint sceneId)
        {
            if (_diamondAwardsDic == null)
            {
                _diamondAwardsDic = JsonExtensions.ToObject<Dictionary<uint, long>>(diamondAwards);
            }
            if (_diamondAwardsDic == null)
            {
                return 0;
            }
            if (_diamondAwardsDic.ContainsKey(sceneId))
            {
                return _diamondAwardsDic[sceneId];
            }
            return 0;
        }

        /// <summary>
        /// Follows the same lazy-parse, 0-on-miss pattern as GetDiamond, over diamondLimitMin.
        /// </summary>
        public long GetDiamondLimitMin(uint sceneId)
        {
            if (_diamondLimitMinDic == null)
            {
                _diamondLimitMinDic = JsonExtensions.ToObject<Dictionary<uint, long>>(diamondLimitMin);
            }
            if (_diamondLimitMinDic == null)
            {
                return 0;
            }
            if (_diamondLimitMinDic.ContainsKey(sceneId))
            {
                return _diamondLimitMinDic[sceneId];
            }
            return 0;
        }

        /// <summary>
        /// 获取广告开启的存在时间
        /// </summary>
        public long GetAdExistTime(uint sceneId)
        {
            // Skips parsing when ADExist is null or empty. Returns -1 rather than 0 for an
            // unlisted scene, so callers can tell no entry apart from a configured 0.
            if (_adExist == null && !string.IsNullOrEmpty(ADExist))
            {
                _adExist = JsonExtensions.ToObject<Dictionary<uint, long>>(ADExist);
            }
            if (_adExist != null && _adExist.TryGetValue(sceneId, out long time))
            {
                return time;
            }
            return -1;
        }
        /// <summary>
        /// 加成系数
        /// </summary>
        public string parameterScene;
        /// <summary>
        /// 加成对应的场景Id
        /// </summary>
        public uint[] parameterDValid;
        /// <summary>
        /// 加成对应当前出现服务员数
        /// </summary>
        public string parameterD;

        [System.NonSerialized]
        private Dictionary<uint, double> _parameterScene;

        [System.NonSerialized]
        private Dictionary<long, long> _parameterD;

        /// <summary>
        /// 乘以加成系数
        /// </summary>
        public double GetParameterScene(uint sceneId)
        {
            // Parses parameterScene once. A scene without an entry gives 0, so a caller
            // multiplying by the result gets 0 for that scene.
            if (_parameterScene == null && !string.IsNullOrEmpty(parameterScene))
            {
                _parameterScene = JsonExtensions.ToObject<Dictionary<uint, double>>(parameterScene);
            }
            if (_parameterScene != null && _parameterScene.TryGetValue(sceneId, out double num))
            {
                return num;
            }
            return 0;
        }

        /// <summary>
        /// 银两加基础值
        /// </summary>
        public long GetParameterD(uint sceneId, float value)
        {
            // A null or empty parameterDValid means no scene qualifies, so the result is 0 before
            // parameterD is ever parsed.
            if (parameterDValid == null || parameterDValid.Length == 0)
            {
                return 0;
            }
            // Linq Contains over the array, which is a linear scan.
            if (!parameterDValid.Contains(sceneId))
            {
                return 0;
            }
            if (_parameterD == null && !string.IsNullOrEmpty(parameterD))
            {
                _parameterD = JsonExtensions.ToObject<Dictionary<long, long>>(parameterD);
            }

            if (_parameterD != null)
            {
                // Turns the fraction into a percentage, for example value 0.3 gives v = 70.
                float v = (1f - value) * 100f;
                // Returns the value of the first entry, in enumeration order, whose key is at most
                // v. With entries {80:5, 50:3, 0:1} and v = 70, key 80 is skipped and 50 matches,
                // giving 3.
                foreach (var item in _parameterD)
                {
                    if (item.Key <=  v)
                    {
                        return item.Value;
                    }
                }
                // When every key exceeds v, the last entry's value is used. An empty parsed
                // dictionary makes Last() throw InvalidOperationException.
                return _parameterD.Last().Value;
            }

            return 0;
        }
    }
}
