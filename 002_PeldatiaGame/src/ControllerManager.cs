/*
 * Static registry that maps each SystemEntry to one Controller and routes open, exit and pause
 * requests to it. Registering stores the controller and calls its persistent-event hook. Every
 * other call looks the entry up first; if it is missing, the call logs an error and does nothing
 * or returns false. The controller's own IsOpen or IsPause flag is then checked, so repeated open
 * or exit requests are logged and rejected, and repeated pause requests are skipped quietly.
 */
using System.Collections.Generic;
using Peldatia.Framework;
using Peldatia.FirmWare;

namespace  Peldatia.Game
{
    public static class ControllerManager
    {
        /// <summary>
        /// Starts with room for 64 entries; it grows past that as needed.
        /// </summary>
        private static Dictionary<SystemEntry, Controller> Controllers { get; set; }
        static ControllerManager()
        {
            Controllers = new Dictionary<SystemEntry, Controller>(64);
        }
        /// <summary>
        /// Registering an entry again overwrites the earlier controller, and
        /// OnRegisterPersistentEvent runs again for the new one.
        /// </summary>
        public static void RegisterController(SystemEntry entry, Controller controller)
        {
            Controllers[entry] = controller;
            controller.OnRegisterPersistentEvent();
        }
        /// <summary>
        /// An unregistered entry counts as closed.
        /// </summary>
        public static bool SystemIsOpened(SystemEntry entry)
        {
            Controller controller;
            if (!Controllers.TryGetValue(entry, out controller))
            {
                ULogger.Error(0, "systementry {0} is not bind with controller");
                return false;
            }
            return controller.IsOpen;
        }
        /// <summary>
        /// The method returns early when the flag already matches, so OnLogicPause fires only on a
        /// real change, and after IsPause is updated.
        /// </summary>
        public static void PauseSystem(SystemEntry entry, bool isPause)
        {
            Controller controller;
            if (!Controllers.TryGetValue(entry, out controller))
            {
                ULogger.Error(0, "systementry {0} is not bind with controller");
                return;
            }
            if (controller.IsPause == isPause)
                return;
            controller.IsPause = isPause;
            controller.OnLogicPause(isPause);
        }
        /// <summary>
        /// Applies the same change-only rule as PauseSystem to every registered controller;
        /// controllers already in the requested state are left alone.
        /// </summary>
        public static void PauseAllSystem(bool isPause)
        {
            using (var et = Controllers.GetEmuratorObject())
            {
                while (et.MoveNext())
                {
                    if (et.Value.IsPause != isPause)
                    {
                        et.Value.IsPause = isPause;
                        et.Value.OnLogicPause(isPause);
                    }
                }
            }
        }
        /// <summary>
        /// IsOpen is not set here; the only effect is the call to OnStartup with startupParam,
        /// which defaults to 0.
        /// </summary>
        public static void OpenSystem(SystemEntry entry, int startupParam = 0)
        {
            Controller controller;
            if (!Controllers.TryGetValue(entry, out controller))
            {
                ULogger.Error(0, "systementry {0} is not bind with controller");
                return;
            }
            if (controller.IsOpen)
            {
                ULogger.Error(0, "SystemEntry {0} is areadly Opened!", entry);
                return;
            }
            controller.OnStartup(startupParam);
        }
        /// <summary>
        /// Calls OnExited only when the controller reports itself open; IsOpen is not changed here
        /// either.
        /// </summary>
        public static void ExitSystem(SystemEntry entry)
        {
            Controller controller;
            if (!Controllers.TryGetValue(entry, out controller))
            {
                ULogger.Error(0, "systementry {0} is not bind with controller");
                return;
            }
            if (!controller.IsOpen)
            {
                ULogger.Error(0, "SystemEntry {0} is not Opened!", entry);
                return;
            }
            controller.OnExited();
        }
    }
}
