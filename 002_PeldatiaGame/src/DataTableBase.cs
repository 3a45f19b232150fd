/*
 * Base class for tables saved by DBLiteMgr. The four ProtoIgnore properties hold save bookkeeping
 * that protobuf skips, so the key and name must be restored by Init(name, key) after every load.
 */
using ProtoBuf;

namespace Peldatia.Game
{
    //保存数据系统
    [ProtoContract(IgnoreUnknownSubTypes = true)]
    public class DataTableBase
    {
        [ProtoIgnore]
        public string TableName { get; private set; }

        [ProtoIgnore]
        public string TableKey { get; private set; }

        [ProtoIgnore]
        public float TableSaveTimer { get;  set; }

        [ProtoIgnore]
        public int ChangeTimes { get; set; }

        public virtual void Creat()
        {

        }

        public virtual void Init()
        {

        }

        public void Init(string tableName, string tableKey)
        {
            TableName = tableName;
            TableKey = tableKey;
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        public void SaveData(bool save = false)
        {
            // With save true this only flushes PlayerPrefs; the bytes of this table are written
            // later by OnUpdate.
            DBLiteMgr.SetData(this);
            if (save)
            {
                DBLiteMgr.Save();
            }
        }

        public void SaveDataNormal()
        {
            DBLiteMgr.SetDataNoraml(this);
        }
    }
}
