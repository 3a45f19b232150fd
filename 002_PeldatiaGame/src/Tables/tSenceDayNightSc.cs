/*
 * A container whose items array holds tSenceDayNight rows.
 */
namespace Peldatia.Game.Tables
{
    [System.Serializable]
    public class tSenceDayNightSc:ScTable
    {
        public tSenceDayNight[] items;
    }
}
