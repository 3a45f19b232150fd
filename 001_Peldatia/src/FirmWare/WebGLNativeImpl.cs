using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Peldatia.FirmWare;

namespace Peldatia.FirmWare
{
    /// <summary>
    /// 独立更新方案部分实现
    /// </summary>
    internal class WebGLNativeImpl : DefaultNativeImpl
    {

    }
}
