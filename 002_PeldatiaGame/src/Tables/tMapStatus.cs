/*
 * Map status rows holding colour strings plus background and title fields, with no logic;
 * tMapStatusSc carries them in items.
 */
namespace Peldatia.Game.Tables
{
    [System.Serializable]
    public class tMapStatusSc : ScTable
    {
        public tMapStatus[] items;
    }
    
    [System.Serializable]
    public class tMapStatus : TableItem
    {
        public string name_color;
        public string bg_color;
        public string desc1_color;
        public string desc2_color;
        public string progress_color;
        public string mapBg;
        public string mapTitle;
    }
}
