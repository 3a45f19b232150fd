/*
 * Abstract base for controllers: IsReady starts true, OnStartup marks the controller open and not
 * ready, and OnExited marks it closed, while the persistent-event and pause hooks do nothing here.
 */
namespace Peldatia.Game
{
    public abstract class Controller
    {
        public bool IsReady { get; protected set; } = true;
        public bool IsPause { get; set; }
        public bool IsOpen { get; set; }
        
        public virtual void OnRegisterPersistentEvent()
        {
            
        }

        public virtual void OnStartup(int startupParam)
        {
            IsOpen = true;
            IsReady = false;
        }

        public virtual void OnLogicPause(bool isPause)
        {

        }

        public virtual void OnExited()
        {
            IsOpen = false;
        }
    }
}
