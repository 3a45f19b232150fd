using UnityEngine;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// Hands out the MonoAdaptor whose frame events drive background services; one adaptor on
    /// SingletonRoot serves every caller.
    /// </summary>
    public static class RuntimeThreadStartHelper
    {
        private static MonoAdaptor _adaptor;

        public static MonoAdaptor GetThreadAdp(int threadId)
        {
            if (_adaptor == null)
                _adaptor = SingletonRoot.Root.AddComponent<MonoAdaptor>();
            return _adaptor;
        }
    }
}
