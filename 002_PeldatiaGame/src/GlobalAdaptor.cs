using Peldatia.FirmWare;

namespace Peldatia.Game
{
    /// <summary>
    /// The game's one global frame hook: systems that are not MonoBehaviours subscribe to the
    /// update, lateUpdate, onDisable, onDestroy and onApplicationPause events of its monoAdaptor,
    /// which lives on the singleton's own GameObject under SingletonRoot.
    /// </summary>
    public class GlobalAdaptor : SingletonBehaviour<GlobalAdaptor>
    {
        private MonoAdaptor _monoAdaptor;

        public MonoAdaptor monoAdaptor => _monoAdaptor ? _monoAdaptor : (_monoAdaptor = gameObject.AddComponent<MonoAdaptor>());
    }
}
