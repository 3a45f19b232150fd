/*
 * Abstract base that stores a GamePlayer and offers empty Init, RegisterProcessors and Cleanup
 * hooks.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;

namespace Peldatia.Game
{
    public abstract class Model
    {
        public GamePlayer player { get; protected set; }

        protected Model(GamePlayer player)
        {
            this.player = player;
            // This virtual call runs from the base constructor, before any derived constructor
            // body, so overrides see player set but not fields that the derived constructor
            // assigns.
            RegisterProcessors();
        }

        public virtual void Init()
        {
        }
        
        protected virtual void RegisterProcessors()
        {
        }

        public virtual void Cleanup()
        {
        }
    }
}
