/*
 * Login entry destroys UI except the LOGIN cache priority, then finishes at once by opening
 * SDKStartUp; GameWorld is the only transition target registered here.
 */
using Peldatia.FirmWare;
using Peldatia.Framework;

namespace Peldatia.Game
{
    public class LoginState : GameStateMgr.State
    {
        public LoginState()
        {
            state = StateCode.Login;
            toNext[(int)StateCode.GameWorld] = Exit;
        }

        protected override void Enter()
        {
            base.Enter();
            UIManager.DestroyUIWithout(eCachePriority.LOGIN);
            
            EnterFinish();
        }

        protected override void EnterFinish()
        {
            base.EnterFinish();
            ControllerManager.OpenSystem(SystemEntry.SDKStartUp);
        }
    }
}
