/*
 * Stores the player's settings as a protobuf contract with fields 1 to 4: bgm, sound, language
 * index and a first-run flag. Each setter writes one field and calls SaveData immediately, so
 * every change is saved on its own.
 */
using ProtoBuf;

namespace Peldatia.Game
{
    [ProtoContract]
    public class SettingData : DataTableBase
    {
        [ProtoMember(1)] 
        public int bgm;
        
        [ProtoMember(2)] 
        public int sound;
        
        [ProtoMember(3)] 
        public int languageId;
        
        /// <summary>
        /// Stays 0 until the first SettingModel load sets it to 1.
        /// </summary>
        [ProtoMember(4)]
        public int isFrist;

        public void SetBGM(int state)
        {
            bgm = state;
            SaveData();
        }

        public void SetSound(int state)
        {
            sound = state;
            SaveData();
        }

        public void SetFirst(int state)
        {
            isFrist = state;
            SaveData();
        }

        public void SetLanguage(int index)
        {
            languageId = index;
            SaveData();
        }
    }
}
