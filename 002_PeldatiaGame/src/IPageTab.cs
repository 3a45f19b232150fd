/*
 * Contract for a page tab with two pairs of selection hooks.
 */
using UnityEngine;

namespace Peldatia.Game
{
    public interface IPageTab
    {
        void DoSelect();

        void DoUnselect();

        void OnSelect();

        void OnUnselect();
    }
}
