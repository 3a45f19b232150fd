/*
 * Stores two pool sizing numbers, a pre-allocation count and a high water line. The constructor
 * sets both, and their properties can change them.
 */
namespace Peldatia.Framework
{
    public class PoolParam
    {
        private int _preAlloc;
        private int _hightWaterLine;

        public int hightWaterLine
        {
            get { return _hightWaterLine; }
            set { _hightWaterLine = value; }
        }

        public int preAlloc
        {
            get { return _preAlloc; }
            set { _preAlloc = value; }
        }
        
        public PoolParam(int pre, int hwl)
        {
            preAlloc = pre;
            hightWaterLine = hwl;
        }
    }
}
