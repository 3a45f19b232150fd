/*
 * Gives typed access to single rows of the global config table, each fetched by a fixed id through
 * Table<tGlobal>.FindItemByID. Rows that pack structured data in strValue are parsed with ToObject
 * on first use and kept in private static fields, so later calls skip the lookup and the parsing;
 * nothing in this class clears these caches. Some caches are shared by several methods:
 * _properties by two and _lowPatientBuffs by four. Whichever of those methods runs first fills the
 * cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peldatia.FirmWare;
using UnityEngine;

namespace Peldatia.Game.Tables
{
    [System.Serializable]
    public class tGlobal : TableItem<tGlobal>
    {
        public uint intValue;
        public float floatValue;
        public string strValue;
        public int[] intArrValue;

        /// <summary>
        /// Filled once from row 20217's strValue. Each key is an upper bound on bed count, and its
        /// value is the result for counts up to that bound.
        /// </summary>
        private static Dictionary<int,int> _carRegionMax;
        public static tGlobal GetById(uint id)
        {
            return Table<tGlobal>.FindItemByID(id);
        }

        public static tGlobal GetCarCome()
        {
            return  Table<tGlobal>.FindItemByID(20204);
        }
        public static float GetAttackSpeed()
        {
            // intValue is stored scaled by 1000, so 1500 yields 1.5f; the float division keeps the
            // fraction.
            return Table<tGlobal>.FindItemByID(20203).intValue / 1000f;
        }
        public static tGlobal GetCarRegionMax()
        {
            return Table<tGlobal>.FindItemByID(20217);

        }
        public static int GetCarRegionMaxByBedCount(long bedCount)
        {
            if (_carRegionMax  is null)
            {
                _carRegionMax = Table<tGlobal>.FindItemByID(20217).strValue.ToObject<Dictionary<int, int>>();
            }

            // Keys are checked in enumeration order and the first key at or above bedCount wins,
            // so keys must be listed ascending. For example, {10:2, 20:3, 50:5} gives 3 for 15
            // beds and 2 for 10 beds.
            foreach (var pair in _carRegionMax)
            {
                if (bedCount <= pair.Key)
                {
                    return pair.Value;
                }
            }
            // Only reached when bedCount exceeds every key, so 60 beds gives 5 in the example
            // above; Last() throws on an empty dictionary.
            return _carRegionMax.Last().Value;
        }
        private static string[] _trashPaths;
        public static string GetRandomTrashPath()
        {
            if (_trashPaths == null)
            {
                _trashPaths = Table<tGlobal>.FindItemByID(20105).strValue.ToObject<string[]>();
            }
            // Integer Random.Range excludes its upper bound, so every index from 0 to Length-1 is
            // possible. An empty list makes Range return 0, and the indexing then throws.
            return _trashPaths[UnityEngine.Random.Range(0, _trashPaths.Length)];
        }
        
        /// <summary>
        /// Parsed from row 20208 by whichever of RestartPatientPropertyValue or
        /// GetPatientMainProperty runs first. Each value array supplies a lower bound at index 0
        /// and an upper bound at index 1.
        /// </summary>
        private static Dictionary<Attributes, long[]> _properties;

        public static long RestartPatientPropertyValue( Attributes attribute)
        {
            if (_properties is null)
            {
                _properties =Table<tGlobal>.FindItemByID(20208).strValue.ToObject<Dictionary<Attributes, long[]>>();
            }

            // The float overload of Random.Range includes both ends and the cast truncates, so
            // [10, 20] gives 10 to 19, or 20 only on an exact hit. Bounds pass through float, so
            // they stay exact only up to 16,777,216. A missing attribute throws
            // KeyNotFoundException.
            return (long)UnityEngine.Random.Range((float)_properties[attribute][0], (float)_properties[attribute][1]);
        }
        
        public static List<Attributes> GetPatientMainProperty()
        {
            if (_properties is null)
            {
                _properties =Table<tGlobal>.FindItemByID(20208).strValue.ToObject<Dictionary<Attributes, long[]>>();
            }

            var temp = new List<Attributes>();
            
            foreach (var item in _properties)
            {
                temp.Add(item.Key);
            }
            return temp;
        }
        //tGlobal31000;31001;
        public static (uint gender,uint personalityType)GetPatientInfoRanDom()
        {
            // Rows 31000 and 31001 are read as parallel arrays: one random index picks both
            // entries, so personalityType needs at least as many entries as gender.
            var gender = Table<tGlobal>.FindItemByID(31000).intArrValue;
            var personalityType = Table<tGlobal>.FindItemByID(31001).intArrValue;

            var index = UnityEngine.Random.Range(0, gender.Length);

            return ((uint) gender[index],(uint)  personalityType[index]);
        }
        
        //tGlobal 20303 诊所阈值
        private static Dictionary<uint,long> _receptionMinimums;
        public static long GetReceptionMinimum(uint id)
        {
            if (_receptionMinimums is null)
            {
                _receptionMinimums = Table<tGlobal>.FindItemByID(20303).strValue.ToObject<Dictionary<uint,long>>();
            }

            // An id absent from the map leaves value at its default, so the method returns 0.
            _receptionMinimums.TryGetValue(id, out var value);
            return value;
        }

        /// <summary>
        /// tGlobal 30100 离线下来量与诊室的关系
        /// </summary>
        /// <returns></returns>
        private static Dictionary<long, long> _patientOfflineDict;
        public static Dictionary<long, long> GetPatientOfflineDict()
        {
            if (_patientOfflineDict is null)
            {
                _patientOfflineDict = Table<tGlobal>.FindItemByID(30100).strValue.ToObject<Dictionary<long, long>>();
            }
            // Callers receive the cached dictionary itself, so any change one caller makes is seen
            // by every later caller.
            return _patientOfflineDict;
        }
        
        /// <summary>
        /// tglobal 40500
        /// </summary>
        /// <param name="hour"></param>
        /// <param name="sceneId"></param>
        /// <returns></returns>
        private static Dictionary<long, uint[][]> _shopPatients;
        public static long GetShopPatientsNum(long hour,uint sceneId)
        {
            if (_shopPatients is null)
            {
                _shopPatients = Table<tGlobal>.FindItemByID(40500).strValue.ToObject<Dictionary<long, uint[][]>>();
            }

            // Each entry under an hour is a pair [sceneId, count], and the first pair whose scene
            // matches gives the count. For example, {9: [[1,4],[2,6]]} returns 6 for hour 9 and
            // scene 2. An unknown hour or scene gives 0.
            if (_shopPatients.ContainsKey(hour))
            {
                foreach (var value in _shopPatients[hour])
                {
                    if (value[0] == sceneId)
                    {
                        return value[1];
                    }
                }
                return 0;
            }
            else
            {
                return 0;
            }
        }

        private static string[] _weathers;
        public static string GetRandomWeather()
        {
            if (_weathers == null)
            {
                _weathers =Table<tGlobal>.FindItemByID(90000).strValue.ToObject<string[]>();
            }

            // Same index rule as GetRandomTrashPath: any element can be chosen, and an empty list
            // throws.
            return _weathers[UnityEngine.Random.Range(0, _weathers.Length)];
        }

        private static tGlobal _por20222;
        public static tGlobal GetPor20222()
        {
            if (_por20222 == null)
            {
                // The whole row is cached, not a parsed field; tPatient.GetEmotionMultiple reads
                // its intArrValue as pressure thresholds.
                _por20222 = Table<tGlobal>.FindItemByID(20222);
            }

            return _por20222;
        }

        /// <summary>
        /// Shared by the four low-patient accessors below. In each value array, index 0 is read as
        /// the attribute value and index 1 as the buff id.
        /// </summary>
        private static Dictionary<Attributes, uint[]> _lowPatientBuffs;

        public static IReadOnlyDictionary<Attributes, uint[]> GetLowPatientBuffs()
        {
            if (_lowPatientBuffs is null)
            {
                _lowPatientBuffs = Table<tGlobal>.FindItemByID(50005).strValue.ToObject<Dictionary<Attributes, uint[]>>();
            }

            return _lowPatientBuffs;
        }
        
        public static Attributes GetLowPatientAttribute(int index)
        {
            if (_lowPatientBuffs is null)
            {
                _lowPatientBuffs = Table<tGlobal>.FindItemByID(50005).strValue.ToObject<Dictionary<Attributes, uint[]>>();
            }

            // Picks the key at position index in enumeration order; an index outside 0 to Count-1
            // makes ElementAt throw.
            return _lowPatientBuffs.ElementAt(index).Key;
        }
        public static long GetLowPatientAttributeValue(Attributes attribute)
        {
            if (_lowPatientBuffs is null)
            {
                _lowPatientBuffs = Table<tGlobal>.FindItemByID(50005).strValue.ToObject<Dictionary<Attributes, uint[]>>();
            }

            // An attribute that is not configured yields 0 here and in GetLowPatientBuffId,
            // instead of throwing.
            if (!_lowPatientBuffs.ContainsKey(attribute))
            {
                return 0;
            }
            return _lowPatientBuffs[attribute][0];
        }

        public static uint GetLowPatientBuffId(Attributes attribute)
        {
            if (_lowPatientBuffs is null)
            {
                _lowPatientBuffs = Table<tGlobal>.FindItemByID(50005).strValue.ToObject<Dictionary<Attributes, uint[]>>();
            }

            if (!_lowPatientBuffs.ContainsKey(attribute))
            {
                return 0;
            }
            return _lowPatientBuffs[attribute][1];
        }
        
        private static Dictionary<long, long> _patientOfflineCreateDict;
        
        public static IReadOnlyDictionary<long, long> GetPatientOfflineCreateDict()
        {
            if (_patientOfflineCreateDict is null)
            {
                _patientOfflineCreateDict = Table<tGlobal>.FindItemByID(30101).strValue.ToObject<Dictionary<long, long>>();
            }

            return _patientOfflineCreateDict;
        }

        private static tGlobal _blackhouseHeal;
        public static tGlobal BlackHouseHeal
        {
            get
            {
                if (_blackhouseHeal == null)
                {
                    _blackhouseHeal = Table<tGlobal>.FindItemByID(20205);
                }

                return _blackhouseHeal;
            }
        }
    }
}
