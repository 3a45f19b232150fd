/*
 * An empty MonoBehaviour used as a marker; SceneMgr's CommonScenes map takes it as a type
 * argument.
 */
using UnityEngine;

namespace Peldatia.Framework
{
    public class LightRenderRoot : MonoBehaviour
    {
    }
}
