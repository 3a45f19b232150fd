/*
 * Keeps at most one GameObject shown at a time. Assigning Show hides the previous object and shows
 * the new one. Assigning null hides the current object. Destroy only drops the reference; it
 * neither hides nor destroys the object.
 */
using UnityEngine;
using Peldatia.Framework;

namespace Peldatia.Game
{
    /// <summary>
    /// 实例化对象类 
    /// 实现同一时间只允许存在一个实例化GO
    /// </summary>
    public class GOone 
    {
        private GameObject _now;

        public GameObject Show
        {
            get { return _now; }
            set
            {
                // Assigning the object already held is ignored, so re-showing the same object
                // never toggles it off and on.
                if (_now != value)
                {
                    if (_now != null)
                    {
                        _now.SetActivate(false);
                    }

                    _now = value;
                    if (value != null)
                    {
                        value.SetActivate(true);
                    }
                }
            }
        }
        
        /// <summary>
        /// 切换界面的时候 会在页面的清理函数 调用Destroy
        /// 销毁 引用至空
        /// 具体的销毁逻辑 一定在界面的releaseView中由界面业务组装
        /// </summary>
        public void Destroy()
        {
            _now = null;
        }
    }
}
