/*
 * Lobby entry: Enter stops non-background audio, destroys UI except the Lobby cache priority and
 * attaches OnUpdate. That hook waits until the three table flags are set, detaches itself and
 * calls EnterFinish, which opens MainGameController if it is not already open. Leaving for
 * GameWorld or Login both end in Exit.
 */
using System;
using Peldatia.FirmWare;
using Peldatia.Framework.Common;
using Peldatia.Framework;

namespace Peldatia.Game
{
    public class LobbyState : GameStateMgr.State
    {
        public LobbyState()
        {
            state = StateCode.Lobby;
            toNext[(int)StateCode.GameWorld] = Exit;
            toNext[(int)StateCode.Login] = ToLogin;
        }

        protected override void Enter()
        {
            base.Enter();

            // Walks every AudioChannel by its name and stops every channel except Background.
            string[] names = Enum.GetNames(typeof(AudioChannel));
            for (int i = 0, length = names.Length; i < length; i++)
            {
                string item = names[i];
                AudioChannel audioChannel = (AudioChannel)Enum.Parse(typeof(AudioChannel), item);
                if (audioChannel != AudioChannel.Background)
                {
                    AudioManager.StopChannel(audioChannel);
                }
            }

            UIManager.DestroyUIWithout(eCachePriority.Lobby);

            GlobalAdaptor.Instance.monoAdaptor.update += OnUpdate;
        }

        /// <summary>
        /// Once the table check passes, the handler is removed before EnterFinish runs, so an
        /// exception from EnterFinish is logged by the catch and is not retried on a later frame.
        /// </summary>
        private void OnUpdate(MonoAdaptor adaptor)
        {
            try
            {
                //等待配置表加载完成
                if(!TableMgr.table1Loaded|| !TableMgr.table2Loaded || !TableMgr.tableNLoaded)
                {
                    return;
                }

                GlobalAdaptor.Instance.monoAdaptor.update -= OnUpdate;
                EnterFinish();
            }
            catch (Exception e)
            {
                ULogger.Error(ULogModule.None, e);
            }
        }

        protected override void EnterFinish()
        {
            base.EnterFinish();

            // The guard keeps MainGameController from being opened a second time when the lobby is
            // re-entered while it is still open.
            if (!ControllerManager.SystemIsOpened(SystemEntry.MainGameController))
            {
                ControllerManager.OpenSystem(SystemEntry.MainGameController);
            }
        }

        private void ToLogin(GameStateMgr.State next)
        {
            Exit(next);
        }
    }
}
