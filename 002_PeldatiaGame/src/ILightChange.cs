/*
 * Declares a static/dynamic light receiver kind and a colour-change callback.
 */
using UnityEngine;

namespace Peldatia.Game
{
    public enum LightReciverType
    {
        Static,
        Dynamic
    }

    public interface ILightChange
    {
        void NotifyColorChange(Color color);
    }
}
