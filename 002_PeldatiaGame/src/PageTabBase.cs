/*
 * Base for a selectable page tab built from a tab GameObject. DoSelect and DoUnselect play the
 * tab's DOTweenSequence forward or in reverse when one exists, then call the subclass hooks
 * OnSelect and OnUnselect.
 */
using Peldatia.FirmWare;
using UnityEngine;
using UnityEngine.UI;
using Peldatia.Framework;

namespace Peldatia.Game
{
    public abstract class PageTabBase : IPageTab
    {
        public        abstract void OnSelect();
        public        abstract void OnUnselect();
        private       EventAdaptor            _eventAdaptor;
        protected     DOTweenSequence         TabAnim;

        public EventAdaptor EventAdaptor
        {
            get { return _eventAdaptor; }
        }

        protected PageTabBase(GameObject tab)
        {
            // Either component may be absent. EventAdaptor is then null for callers, and the
            // select methods skip the animation.
            _eventAdaptor = tab.GetComponent <EventAdaptor>();
            TabAnim       = tab.GetComponent<DOTweenSequence>();
        }

        public void DoSelect()
        {
            if (TabAnim != null)
            {
                TabAnim.Play();
            }

            // The hook runs right after the tween starts, without waiting for it to finish.
            OnSelect();
        }

        public void DoUnselect()
        {
            if (TabAnim != null)
            {
                TabAnim.PlayReverse();
            }

            OnUnselect();
        }
    }
}
