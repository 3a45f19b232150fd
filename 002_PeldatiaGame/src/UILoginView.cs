/*
 * Login view that maps each LoginPlatform value to the button under Content named after it, and
 * exposes the retry panel and its button. The controller shows only the platforms the SDK offers
 * and switches between the choice panel and the failure panel.
 */
using System;

using System.Collections.Generic;
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;

namespace Peldatia.Game
{
    public class UILoginView : View
    {
        public override eCachePriority CachePriority => eCachePriority.LOGIN;
        
        public override eVIEW_ID ViewId => eVIEW_ID.LOGIN_VIEW;
        
        public override eUILayerType LayerType => eUILayerType.Default;

        public Dictionary<LoginPlatform, EventAdaptor> Platforms { get; private set; }

        public GameObject SelectRoot { get; private set; }

        public GameObject LoginFail { get; private set; }

        public EventAdaptor RetryBtn { get; private set; }

        public override void OnInited()
        {
            base.OnInited();
            
            SelectRoot = ViewRoot.FindByPath("Content");
            // Every enum value gets an entry, so a lookup for any platform the SDK reports finds a
            // key.
            var arr = Enum.GetValues(typeof(LoginPlatform));
            Platforms = new Dictionary<LoginPlatform, EventAdaptor>(arr.Length-1);
 
            foreach (LoginPlatform loginPlatform in arr)
            {
                Platforms.Add(loginPlatform, SelectRoot.FindByType<EventAdaptor>(loginPlatform.ToString()));
            }

            LoginFail = ViewRoot.FindByPath("Retry");
            RetryBtn = LoginFail.FindByType<EventAdaptor>("btn");
        }
    }
}
