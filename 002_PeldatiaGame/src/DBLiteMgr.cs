/*
 * Stores game data in PlayerPrefs, both as single typed values and as DataTableBase tables
 * serialized with protobuf and passed through DataEncryExtension. Changing a table only queues it
 * through SetData. OnUpdate runs every frame once StartUpdate has hooked the global adaptor; it
 * counts each queued table's timer down and writes the table through RealSetData. Those writes
 * stay in PlayerPrefs until Save flushes them, which happens after enough writes in a five-second
 * window and on disable, destroy or pause. ClearAll sets isDelete, which turns every later save
 * into a wipe.
 */
using System.Collections.Generic;
using Peldatia.FirmWare;
using System;
using UnityEngine;

namespace Peldatia.Game
{
    public static class DBLiteMgr
    {
        /// <summary>退出游戏保存</summary>
        public static event Action OnDBSave;
        
        /// <summary>清空标记 没法删库 只有标记打上程序遇到退出等一次性写入逻辑时直接调用PlayerPrefs.DeleteAll </summary>
        public static bool isDelete = false;

        /// <summary>
        /// Queue of dirty tables. Entries are never removed; a table whose timer is back at zero
        /// stays listed and is skipped.
        /// </summary>
        private static List<DataTableBase> _listTable = new List<DataTableBase>(32);

        /// <summary>
        /// Table writes since the last periodic flush; more than 8 at the end of a five-second
        /// window triggers Save.
        /// </summary>
        private static int _changeTimes = 0;
        private static float _saveTimer = 0f;

        private static bool _donTSave = false; //如果此值为true 就不会自动保存了

        /// <summary>
        /// 判断是否已经保存过key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool HasValue(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        /// <summary>
        /// 删除某个key
        /// </summary>
        /// <param name="registKey"></param>
        public static void DeleteValue(string registKey)
        {
            PlayerPrefs.DeleteKey(registKey);
        }

        /// <summary>
        /// 获取某个Float键值
        /// </summary>
        /// <param name="registKey"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static float GetFloat(string registKey, float defaultValue = 0.0f)
        {
            return PlayerPrefs.GetFloat(registKey, defaultValue);
        }

        /// <summary>
        /// 保存某个Float键值
        /// </summary>
        /// <param name="registKey"></param>
        /// <param name="value"></param>
        public static void SetFloat(string registKey, float value)
        {
            PlayerPrefs.SetFloat(registKey, value);
        }

        /// <summary>
        /// 获取某个Int键值
        /// </summary>
        /// <param name="registKey"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static Int32 GetInt(string registKey, Int32 defaultValue = 0)
        {
            return PlayerPrefs.GetInt(registKey, defaultValue);
        }

        /// <summary>
        /// 保存某个Int键值
        /// </summary>
        /// <param name="registKey"></param>
        /// <param name="value"></param>
        public static void SetInt(string registKey, Int32 value)
        {
            PlayerPrefs.SetInt(registKey, value);
        }

        /// <summary>
        /// 获取某个字符串键值
        /// </summary>
        /// <param name="registKey"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static string GetString(string registKey, string defaultValue = null)
        {
            return PlayerPrefs.GetString(registKey, defaultValue);
        }

        /// <summary>
        /// 保存某个字符串键值
        /// </summary>
        /// <param name="registKey"></param>
        /// <param name="value"></param>
        public static void SetString(string registKey, string value)
        {
            PlayerPrefs.SetString(registKey, value);
        }

        /// <summary>
        /// 获取表名
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string GetTableName(Type data)
        {
            return data.Name;
        }

        /// <summary>
        /// 获取统一key格式
        /// </summary>
        /// <param name="playerId"></param>
        /// <param name="data"></param>
        /// <param name="dataId"></param>
        /// <returns></returns>
        public static string GetTableKey(uint playerId, Type data, int dataId = 0)
        {
            // Example: player 7, a type named Bag and dataId 3 give "Bag7_3".
            return string.Format("{0}{1}_{2}", data.Name, playerId, dataId);
        }

        

        /// <summary>
        /// Queues the table instead of writing it. A table that is not pending gets 0.3 s, while
        /// another change to a pending table resets its timer to 1 s, so a burst of edits is
        /// written once. ChangeTimes lets OnUpdate force the write after more than 50 edits, and
        /// Contains keeps one queue entry per instance.
        /// </summary>
        public static void SetData(DataTableBase data)
        {
            if (isDelete)
                return;
            if (data.TableSaveTimer == 0)
            {
                data.TableSaveTimer = 0.3f;
            }
            else
            {
                data.TableSaveTimer = 1f;
            }
            data.ChangeTimes += 1;

            if (!_listTable.Contains(data))
            {
                _listTable.Add(data);
            }
        }

        /// <summary>
        /// Protobuf bytes are encrypted to a string and stored under TableKey; GetData reverses
        /// these steps. A table that never got Init(name, key) has no key and is only logged.
        /// </summary>
        private static void RealSetData(DataTableBase data)
        {
            if (isDelete)
                return;
            if (string.IsNullOrEmpty(data.TableKey))
            {
                ULogger.Error(0, string.Format("数据key为空：{0}", data));
                return;
            }
            ULogger.Log(0, string.Format("保存数据:{0}", data.GetType()));

            byte[] saveLite = data.ToProtobuf<DataTableBase>();
            var ency = DataEncryExtension.EncryData(saveLite);
            PlayerPrefs.SetString(data.TableKey, ency);
        }


        /// <summary>
        /// 设置数据 不会自动保存的设置
        /// </summary>
        /// <param name="data"></param>
        public static void SetDataNoraml(DataTableBase data)
        {
            if (isDelete)
                return;
            if (string.IsNullOrEmpty(data.TableKey))
            {
                ULogger.Error(0, string.Format("数据key为空：{0}", data));
                return;
            }
            // Unlike SetData this writes at once, without queueing and without DataEncryExtension;
            // GetDataNormal reads this form.
            string saveLite = data.ToProtobufString();
            PlayerPrefs.SetString(data.TableKey, saveLite);
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="playerID"></param>
        /// <param name="dataId"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T GetData<T>(uint playerID,int dataId = 0) where T : DataTableBase, new()
        {
            T returnvalue;
            // There are three outcomes: nothing stored gives a new instance after Creat, a value
            // that DecryData rejects gives null, and anything else is decoded. Both non-null paths
            // call Init, because protobuf skips the key and name and RealSetData needs the key.
            var dataKey = GetTableKey(playerID, typeof(T),dataId);
            string saveData = PlayerPrefs.GetString(dataKey);
            if (string.IsNullOrEmpty(saveData))
            {
                returnvalue = new T();
                returnvalue.Creat();
                returnvalue.Init(GetTableName(returnvalue.GetType()), dataKey);
               
                return returnvalue;
            }
            //null 解码失败
            byte[] saveByte = DataEncryExtension.DecryData(saveData);
            
            if (saveByte == null)
            {
                return default;
            }
            returnvalue = saveByte.ToObjectProtoBuf<T>();
            returnvalue.Init(GetTableName(returnvalue.GetType()), dataKey);
            return returnvalue;
        }

        /// <summary>
        /// The key is the type name plus the player id with no suffix, e.g. Bag7, and the string is
        /// decoded without DecryData; missing data gives a fresh Creat-ed instance.
        /// </summary>
        public static T GetDataNormal<T>(uint playerID) where T : DataTableBase, new()
        {
            string key = typeof(T).Name + playerID.ToString();
            string value = PlayerPrefs.GetString(key);
            T returnvalue;
            if (string.IsNullOrEmpty(value))
            {
                returnvalue = new T();
                returnvalue.Creat();
            }
            else
            {
                returnvalue = value.ToObjectProtoBuf<T>();
            }
            returnvalue.Init(typeof(T).Name, key);
            return returnvalue;
        }

        /// <summary>
        /// Saves on disable, destroy and pause (not on resume) and runs OnUpdate every frame; each
        /// call adds another set of handlers.
        /// </summary>
        public static void StartUpdate()
        {
            SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.onDisable += (ada) => { Save(); };
            SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.onDestroy += (adaptor) => { Save(); };
            SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.onApplicationPause += (isPause) =>
            {
                if (isPause) { Save(); }
            };
            SingletonBehaviour<GlobalAdaptor>.Instance.monoAdaptor.update += (adaptor) => { OnUpdate(); };
        }

        /// <summary>
        /// Each pending table loses Time.deltaTime and is written when its timer reaches zero or it
        /// has more than 50 changes. Example: a table queued at 0.3 s with 0.2 s frames is written
        /// on the second frame. If 8 or fewer writes happened in a five-second window, the count
        /// carries into the next window.
        /// </summary>
        public static void OnUpdate()
        {
            
            //计时到期或改变超过50次的数据写入 累计写入超过一定次数时定期强制保存一次
            if (_listTable.Count > 0)
            {
                for (int i = 0,max = _listTable.Count; i < max; i++)
                {
                    if (_listTable[i].TableSaveTimer > 0)
                    {
                        if (_donTSave)
                        {
                            // While saving is off no pending timer counts down, so queued tables
                            // wait and are written after SetDontSave(false).
                            break;
                        }
                        _listTable[i].TableSaveTimer -= Time.deltaTime;
                        if (_listTable[i].TableSaveTimer <= 0 || _listTable[i].ChangeTimes > 50)
                        {
                            _listTable[i].TableSaveTimer = 0f;
                            _listTable[i].ChangeTimes = 0;
                            RealSetData(_listTable[i]);
                            _changeTimes += 1;
                        }
                    }
                }
            }

            _saveTimer += Time.deltaTime;

            if (_saveTimer > 5)
            {
                _saveTimer = 0;
                if (_changeTimes > 8)
                {
                    _changeTimes = 0;
                    Save();
                }
            }
        }

        /// <summary>
        /// This does not write queued tables; only OnUpdate does. With isDelete set it wipes every
        /// key instead, so exit-time saves keep the store empty.
        /// </summary>
        public static void Save()
        {
            if (isDelete)
            {
                PlayerPrefs.DeleteAll();
                return;
            }
            
            OnDBSave?.Invoke();
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Sets isDelete first, so no later write or Save can refill the store during this session.
        /// </summary>
        public static void ClearAll()
        {
            isDelete = true;
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Returns stored strings as they are, encrypted or not, and skips absent keys; a key
        /// listed twice makes Dictionary.Add throw.
        /// </summary>
        public static Dictionary<string, string> LoadAllData(List<string> keys)
        {
            PlayerPrefs.Save();
            Dictionary<string, string> dic = new Dictionary<string, string>(keys.Count);
            foreach (var key in keys)
            {
                if (PlayerPrefs.HasKey(key))
                {
                    var value = PlayerPrefs.GetString(key);
                    dic.Add(key, value);
                }
            }

            return dic;
        }

        /// <summary>
        /// Writes values unchanged and does not flush, so they must already be in stored form; they
        /// reach disk at the next Save.
        /// </summary>
        public static void SaveAllData(Dictionary<string, string> dic)
        {
            foreach(var pair in dic)
            {
                PlayerPrefs.SetString(pair.Key, pair.Value);
            }
        }


        public static void SetDontSave(bool dont)
        {
            _donTSave = dont;
        }
    }
}
