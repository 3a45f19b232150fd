using UnityEngine.UI;

namespace UnityEngine.UI
{
    using System;
    using System.Collections.Generic;
    using Object = UnityEngine.Object;
    /// <summary>
    /// 简易对象池类
    /// </summary>
    //-----------------------------------------------------------------------
    public class ScrollItemPool<T> where T : Transform
    {
        /// <summary>
        /// 回收池
        /// </summary>
        readonly Stack<T> m_Stack;
        readonly Func<T> m_ctor;
        readonly Action<T> m_OnRecycle;
        /// <summary>
        /// 池中最多保留的对象个数
        /// </summary>
        int m_Count;
        /// <summary>
        /// 从池中获取且尚未回收的对象的个数
        /// </summary>
        int m_UsedCount;

        //-------------------------------------------------------------------
        public ScrollItemPool(int max = 5, Action<T> actionOnReset = null, Func<T> ctor = null)
        {
            // The stack is pre-sized to max, which is also the most items kept for reuse.
            this.m_Stack = new Stack<T>(max);
            this.m_Count = max;
            this.m_OnRecycle = actionOnReset;
            this.m_ctor = ctor;
        }
        //-------------------------------------------------------------------
        public T Get()
        {
            // Get never constructs: with an empty stack it returns null even when a factory was
            // given, so callers must create the item themselves.
            T element = null;
            if (m_Stack.Count != 0)
            {
                element = this.m_Stack.Pop();
            }
            // The in-use count rises even when null is returned, so it only stays accurate if
            // every Get is matched by one Recycle.
            ++m_UsedCount;
            return element;
        }
        //-------------------------------------------------------------------
        public void Recycle(T item)
        {
            // The reset callback runs before the capacity check, so it also sees items that are
            // about to be destroyed.
            if (m_OnRecycle != null)
                m_OnRecycle(item);
            if (this.m_Stack.Count < this.m_Count)
            {
                this.m_Stack.Push(item);
            }
            else
            {
                // With the pool full, the item's GameObject is destroyed; the caller must not
                // touch it after Recycle.
                Object.Destroy(item.gameObject);
            }
            --m_UsedCount;
        }
        //-------------------------------------------------------------------
        public void Purge()
        {
            // Items destroyed elsewhere compare equal to null under Unity's overloaded equality
            // and are skipped instead of being destroyed twice.
            while (this.m_Stack.Count > 0)
            {
                T t = this.m_Stack.Pop();
                if (null != t)
                {
                    Object.Destroy(t.gameObject);
                }
            }
            this.m_Stack.Clear();
        }
        //------------------------------------------------------------------
        public override string ToString()
        {
            // Reports the in-use count and the stack fill against its maximum, for example 2/5.
            return string.Format("SimpleObjPool: item=[{0}], inUse=[{1}], restInPool=[{2}/{3}] ",
                typeof(T), this.m_UsedCount, this.m_Stack.Count, this.m_Count);
        }
    }
}
