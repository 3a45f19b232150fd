/*
 * A ScriptableObject asset that holds two arrays of DLL path strings, one named for hotfix and one
 * for AOT.
 */
using UnityEngine;

namespace Peldatia.Framework;

public class HybridCLRSetting : ScriptableObject
{
    public string[] hotfixDllPath;
    public string[] aotDllPath;
}
