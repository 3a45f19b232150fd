/*
 * Tracks the single current state object of the game and moves between states. Next builds a fresh
 * state for the requested code and hands it to the toNext slot of the current state for that code.
 * Exit then raises the change-start event, swaps CurState and calls Enter on the new state. The
 * events are shared instances whose fields are overwritten before each emit.
 */
using System;
using Peldatia.FirmWare;
using Peldatia.Framework.Common;
using Peldatia.Framework;

namespace Peldatia.Game
{
    /*
     * GameStateMgr - 游戏生命全周期管理 (管理状态) 
     *      ※ Initial -> Login -> Lobby -> GameWorld
     */
    public static class GameStateMgr
    {
        public class State
        {
            public StateCode state { get; set; }
            public Action<State>[] toNext { get; private set; }

            long EnterTime { get; set; }
            long ExitTime { get; set; }

            protected State()
            {
                // One slot per StateCode, indexed by (int)code, so the codes must run from 0
                // without gaps.
                toNext = new Action<State>[Enum.GetValues(typeof(StateCode)).Length];
            }

            protected virtual void Enter()
            {
                EnterTime = DateTimeExtensions.NowSeconds();
                ULogger.Log(ULogModule.None, "进入状态{0} {1}", state.ToString(), DateTimeExtensions.ToStringAsDateTime(EnterTime));
            }

            protected virtual void EnterFinish()
            {
                EventCollection.GameStateChangedFinishEvent.stateCode = state;
                EventEmitter.Emit(EventCollection.GameStateChangedFinishEvent);
                ULogger.Dbg(ULogModule.None, "进入状态{0}完成,耗时: {1}", state.ToString(), DateTimeExtensions.NowSeconds() - EnterTime);
            }

            // 退出状态不需要进入完成消息!
            protected virtual void Exit(State nextState)
            {
                ExitTime = DateTimeExtensions.NowSeconds();
                ULogger.Dbg(ULogModule.None, "退出状态 {0} {1},持续时间:{2}", state.ToString(), DateTimeExtensions.ToStringAsDateTime(ExitTime), (ExitTime - EnterTime));
                EventCollection.GameStateChangeStartEvent.oldState = state;
                EventCollection.GameStateChangeStartEvent.newState = nextState.state;

                // Emitted before CurState changes, so handlers still see the old CurStateCode.
                EventEmitter.Emit(EventCollection.GameStateChangeStartEvent);
                CurState = nextState;
                CurState.Enter();
            }
        }

        static State CurState { get; set; }
        public static StateCode CurStateCode => CurState.state;

        public static bool Init()
        {
            // Outside play mode CurState stays null, and CurStateCode or Next would then throw.
            if (UnityEngine.Application.isPlaying)
            {
                CurState = new InitialState();
            }
            return true;
        }

        public static LocalCode Next(StateCode state)
        {
            // Asking for the current state does nothing; every path that doesn't throw returns
            // SUCCESS.
            if (CurState != null && CurState.state == state)
            {
                return LocalCode.SUCCESS;
            }
            State next = null;
            switch (state)
            {
                case StateCode.Initial:
                    next = new InitialState();
                    break;
                case StateCode.Login:
                    next = new LoginState();
                    break;
                case StateCode.Lobby:
                    next = new LobbyState();
                    break;
                case StateCode.GameWorld:
                    next = new GameWorldState();
                    break;
                default:
                    ULogger.Dbg(ULogModule.None, "进入错误的状态！！！！");
                    break;
            }
            
            // An unlisted code leaves next null, and a slot that the current state never filled
            // makes Invoke throw.
            CurState.toNext[(int)state].Invoke(next);
            return LocalCode.SUCCESS;
        }
    }
}
