/*
 * Serializable table container holding an array of tAD rows.
 */
using System;

namespace Peldatia.Game.Tables
{
    [Serializable]
    public class tADSc : ScTable
    {
        public tAD[] items;
    }
}
