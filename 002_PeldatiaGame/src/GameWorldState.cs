/*
 * Game-world entry: Enter initialises the bag, opens the guide system and completes at once
 * through EnterFinish, which opens SceneController only when it is not already open. Leaving for
 * Login or Lobby clears active effects and the audio listener before the base exit.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;
using UnityEngine;

namespace Peldatia.Game
{
    public class GameWorldState : GameStateMgr.State
    {
        public GameWorldState()
        {
            state = StateCode.GameWorld;
            toNext[(int)StateCode.Login] = ToLogin;
            toNext[(int)StateCode.Lobby] = ToLobby;
        }

        protected override void Enter()
        {
            base.Enter();
            BagController.Init();
            ControllerManager.OpenSystem(SystemEntry.GuideSystem);
            EnterFinish();
        }

        protected override void EnterFinish()
        {
            base.EnterFinish();

            if (!ControllerManager.SystemIsOpened(SystemEntry.SceneController))
            {
                ControllerManager.OpenSystem(SystemEntry.SceneController);
            }
        }

        protected override void Exit(GameStateMgr.State next)
        {
            // Both transition handlers route through this override, so effects and the audio
            // listener are reset whichever target is chosen.
            EffectManager.ClearActivateEffects();
            AudioManager.ChangeAudioListener(null);
            base.Exit(next);
        }

        private void ToLogin(GameStateMgr.State next)
        {
            Exit(next);
        }

        private void ToLobby(GameStateMgr.State next)
        {
            Exit(next);
        }
    }
}
