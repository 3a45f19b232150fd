using System;

namespace Peldatia.Game
{
    /// <summary>
    /// Base of every fsm whatever its owner type; IFsmManager hands fsms out as this.
    /// </summary>
    public abstract class FsmBase
    {
    }

    /// <summary>
    /// A state of an fsm whose owner is T.
    /// </summary>
    public abstract class FsmState<T> where T : class
    {
    }

    /// <summary>
    /// Fsms are keyed by owner type together with an optional name; the overloads without a name
    /// use the default name.
    /// </summary>
    public interface IFsmManager
    {
        int Count
        {
            get;
        }
        bool HasFsm<T>() where T : class;
        bool HasFsm(Type ownerType);
        bool HasFsm<T>(string name) where T : class;
        bool HasFsm(Type ownerType, string name);
        IFsm<T> GetFsm<T>() where T : class;
        FsmBase GetFsm(Type ownerType);
        IFsm<T> GetFsm<T>(string name) where T : class;
        FsmBase GetFsm(Type ownerType, string name);
        FsmBase[] GetAllFsms();
        void GetAllFsms(System.Collections.Generic.List<FsmBase> results);
        /// <summary>
        /// The params and List overloads create the same fsm; the states are passed as the fsm's
        /// state set.
        /// </summary>
        IFsm<T> CreateFsm<T>(T owner, params FsmState<T>[] states) where T : class;
        IFsm<T> CreateFsm<T>(string name, T owner, params FsmState<T>[] states) where T : class;
        IFsm<T> CreateFsm<T>(T owner, System.Collections.Generic.List<FsmState<T>> states) where T : class;
        IFsm<T> CreateFsm<T>(string name, T owner, System.Collections.Generic.List<FsmState<T>> states) where T : class;
        bool DestroyFsm<T>() where T : class;
        bool DestroyFsm(Type ownerType);
        bool DestroyFsm<T>(string name) where T : class;
        bool DestroyFsm(Type ownerType, string name);
        /// <summary>
        /// Returns false when nothing was destroyed.
        /// </summary>
        bool DestroyFsm<T>(IFsm<T> fsm) where T : class;
        bool DestroyFsm(FsmBase fsm);
    }
    /// <summary>
    /// 有限状态机接口。
    /// </summary>
    public interface IFsm<T> where T : class
    {
        /// <summary>
        /// 获取有限状态机名称。
        /// </summary>
        string Name
        {
            get;
        }

        /// <summary>
        /// 获取有限状态机完整名称。
        /// </summary>
        string FullName
        {
            get;
        }

        /// <summary>
        /// 获取持有者。
        /// </summary>
        T Owner
        {
            get;
        }

        /// <summary>
        /// 获取有限状态机中状态的数量。
        /// </summary>
        int FsmStateCount
        {
            get;
        }

        /// <summary>
        /// 获取有限状态机是否正在运行。
        /// </summary>
        bool IsRunning
        {
            get;
        }

        /// <summary>
        /// 获取有限状态机是否被销毁。
        /// </summary>
        bool IsDestroyed
        {
            get;
        }

        /// <summary>
        /// 获取有限状态机当前状态。
        /// </summary>
        FsmState<T> CurrentState
        {
            get;
        }

        /// <summary>
        /// 获取有限状态机当前状态持续时间。
        /// </summary>
        float CurrentStateTime
        {
            // Time spent in the current state; it resets on each state change.
            get;
        }

        /// <summary>
        /// 开始有限状态机。
        /// </summary>
        /// <typeparam name="TState">要开始的有限状态机状态类型。</typeparam>
        void Start<TState>() where TState : FsmState<T>;

        /// <summary>
        /// 开始有限状态机。
        /// </summary>
        /// <param name="stateType">要开始的有限状态机状态类型。</param>
        void Start(Type stateType);

        /// <summary>
        /// 是否存在有限状态机状态。
        /// </summary>
        /// <typeparam name="TState">要检查的有限状态机状态类型。</typeparam>
        /// <returns>是否存在有限状态机状态。</returns>
        bool HasState<TState>() where TState : FsmState<T>;

        /// <summary>
        /// 是否存在有限状态机状态。
        /// </summary>
        /// <param name="stateType">要检查的有限状态机状态类型。</param>
        /// <returns>是否存在有限状态机状态。</returns>
        bool HasState(Type stateType);

        /// <summary>
        /// 获取有限状态机状态。
        /// </summary>
        /// <typeparam name="TState">要获取的有限状态机状态类型。</typeparam>
        /// <returns>要获取的有限状态机状态。</returns>
        TState GetState<TState>() where TState : FsmState<T>;

        /// <summary>
        /// 获取有限状态机状态。
        /// </summary>
        /// <param name="stateType">要获取的有限状态机状态类型。</param>
        /// <returns>要获取的有限状态机状态。</returns>
        FsmState<T> GetState(Type stateType);

        /// <summary>
        /// 获取有限状态机的所有状态。
        /// </summary>
        /// <returns>有限状态机的所有状态。</returns>
        FsmState<T>[] GetAllStates();

        /// <summary>
        /// 获取有限状态机的所有状态。
        /// </summary>
        /// <param name="results">有限状态机的所有状态。</param>
        void GetAllStates(System.Collections.Generic.List<FsmState<T>> results);

        /// <summary>
        /// 是否存在有限状态机数据。
        /// </summary>
        /// <param name="name">有限状态机数据名称。</param>
        /// <returns>是否存在有限状态机数据。</returns>
        bool HasData(string name);

        /// <summary>
        /// 获取有限状态机数据。
        /// </summary>
        /// <typeparam name="TData">要获取的有限状态机数据类型。</typeparam>
        /// <param name="name">有限状态机数据名称。</param>
        /// <returns>要获取的有限状态机数据。</returns>
        TData GetData<TData>(string name) where TData : System.IConvertible ;

        /// <summary>
        /// 获取有限状态机数据。
        /// </summary>
        /// <param name="name">有限状态机数据名称。</param>
        /// <returns>要获取的有限状态机数据。</returns>
        System.IConvertible GetData(string name);

        /// <summary>
        /// 设置有限状态机数据。
        /// </summary>
        /// <typeparam name="TData">要设置的有限状态机数据类型。</typeparam>
        /// <param name="name">有限状态机数据名称。</param>
        /// <param name="data">要设置的有限状态机数据。</param>
        void SetData<TData>(string name, TData data) where TData : System.IConvertible;

        /// <summary>
        /// 设置有限状态机数据。
        /// </summary>
        /// <param name="name">有限状态机数据名称。</param>
        /// <param name="data">要设置的有限状态机数据。</param>
        void SetData(string name, System.IConvertible data);

        /// <summary>
        /// 移除有限状态机数据。
        /// </summary>
        /// <param name="name">有限状态机数据名称。</param>
        /// <returns>是否移除有限状态机数据成功。</returns>
        bool RemoveData(string name);
    }
}
