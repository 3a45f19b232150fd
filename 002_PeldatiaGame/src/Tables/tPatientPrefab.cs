using Peldatia.GameData;

namespace Peldatia.Game.Tables
{
    [System.Serializable]
    public class tPatientPrefabSc:ScTable
    {
        public tPatientPrefab[] items;
    }
    
    [System.Serializable]
    public class tPatientPrefab : TableItem
    {
        public EPatientType patient_type;
        public ERankLevel rank;
        public string prefab;
    }
}
