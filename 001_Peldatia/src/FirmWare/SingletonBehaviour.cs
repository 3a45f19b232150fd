/*
 * Gives each MonoBehaviour type T one shared instance under SingletonRoot.Root. The first read, or
 * a read after the cached one was destroyed, looks for an existing T there and otherwise creates a
 * child GameObject named after T.
 */
using UnityEngine;

namespace Peldatia.FirmWare
{
    public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T _instance;
        public static T Instance => _instance ? _instance : Init();
        static T Init()
        {        
            _instance = SingletonRoot.Root.GetComponentInChildren<T>();
            if (_instance) return _instance;
            var obj = new GameObject(typeof(T).Name);
            obj.transform.SetParent(SingletonRoot.Root.transform);
            _instance = obj.AddComponent<T>();
            return _instance;
        }
    }
}
