
/*
 * Rows tying a patient type and rank to a prefab path string; tPatientPrefabSc carries them in
 * items.
 */
namespace Peldatia.Game.Tables
{
    [System.Serializable]
    public class tPatientPrefabSc:ScTable
    {
        public tPatientPrefab[] items;
    }
    
    [System.Serializable]
    public class tPatientPrefab : TableItem<tPatientPrefab>
    {
        public EPatientType patient_type;
        public ERankLevel rank;
        public string prefab;
    }
}
