/*
 * Role rows holding a name id, an icon and a model string; GetRoleConfig returns the row for a
 * role id through Table<tRole>.
 */
namespace Peldatia.Game.Tables
{
    [System.Serializable]
    public class tRoleSc:ScTable
    {
        public tRole[] items;
    }
    
    [System.Serializable]
    public class tRole : TableItem
    {
        public uint name;
        public string icon;
        public string model;
        
        public static tRole GetRoleConfig(uint roleId)
        {
            return Table<tRole>.FindItemByID(roleId);
        }
    }
}
