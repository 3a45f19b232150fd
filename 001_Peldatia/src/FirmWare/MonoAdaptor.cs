/*
 * Turns Unity lifecycle messages into C# events, so plain classes can run code each frame or on
 * enable, disable, destroy and pause without their own MonoBehaviour. ExecuteAlways makes these
 * messages fire in the editor too. Awake and Start handlers are called once and then dropped. The
 * other events keep their handlers until they are removed or ClearEvent runs. Subclasses can
 * override the virtual message methods.
 */
using System;
using UnityEngine;
namespace Peldatia.FirmWare
{
	[ExecuteAlways]
	public class MonoAdaptor : MonoBehaviour
	{
		private Action<MonoAdaptor> awake__;

		private Action<MonoAdaptor> start__;

		private Action<MonoAdaptor> update__;

		private Action<MonoAdaptor> fixedupdate__;

		private Action<MonoAdaptor> lateUpdate__;

		private Action<MonoAdaptor> onEnable__;

		private Action<MonoAdaptor> onDisable__;

		private Action<MonoAdaptor> onDestroy__;

		private Action<bool> onApplicationPause__;

		/// <summary>
		/// Handlers added through OnClearAttachSound. They run on destroy after the onDestroy
		/// handlers and have no matching remove.
		/// </summary>
		private Action<MonoAdaptor> onClearAttachSound__;

		/// <summary>
		/// When the object is active, Unity calls Awake inside AddComponent, so a handler added
		/// afterwards only runs if the object was inactive at that point.
		/// </summary>
		public event Action<MonoAdaptor> awake
		{
			add
			{
				awake__ = (Action<MonoAdaptor>)Delegate.Combine(awake__, value);
			}
			remove
			{
				awake__ = (Action<MonoAdaptor>)Delegate.Remove(awake__, value);
			}
		}

		public event Action<MonoAdaptor> start
		{
			add
			{
				start__ = (Action<MonoAdaptor>)Delegate.Combine(start__, value);
			}
			remove
			{
				start__ = (Action<MonoAdaptor>)Delegate.Remove(start__, value);
			}
		}

		public event Action<MonoAdaptor> onEnable
		{
			add
			{
				onEnable__ = (Action<MonoAdaptor>)Delegate.Combine(onEnable__, value);
			}
			remove
			{
				onEnable__ = (Action<MonoAdaptor>)Delegate.Remove(onEnable__, value);
			}
		}

		public event Action<MonoAdaptor> onDisable
		{
			add
			{
				onDisable__ = (Action<MonoAdaptor>)Delegate.Combine(onDisable__, value);
			}
			remove
			{
				onDisable__ = (Action<MonoAdaptor>)Delegate.Remove(onDisable__, value);
			}
		}

		public event Action<MonoAdaptor> update
		{
			add
			{
				update__ = (Action<MonoAdaptor>)Delegate.Combine(update__, value);
			}
			remove
			{
				update__ = (Action<MonoAdaptor>)Delegate.Remove(update__, value);
			}
		}

		public event Action<MonoAdaptor> fixedUpdate
		{
			add
			{
				fixedupdate__ = (Action<MonoAdaptor>)Delegate.Combine(fixedupdate__, value);
			}
			remove
			{
				fixedupdate__ = (Action<MonoAdaptor>)Delegate.Remove(fixedupdate__, value);
			}
		}

		public event Action<MonoAdaptor> lateUpdate
		{
			add
			{
				lateUpdate__ = (Action<MonoAdaptor>)Delegate.Combine(lateUpdate__, value);
			}
			remove
			{
				lateUpdate__ = (Action<MonoAdaptor>)Delegate.Remove(lateUpdate__, value);
			}
		}

		public event Action<MonoAdaptor> onDestroy
		{
			add
			{
				onDestroy__ = (Action<MonoAdaptor>)Delegate.Combine(onDestroy__, value);
			}
			remove
			{
				onDestroy__ = (Action<MonoAdaptor>)Delegate.Remove(onDestroy__, value);
			}
		}

		public event Action<bool> onApplicationPause
		{
			add
			{
				onApplicationPause__ = (Action<bool>)Delegate.Combine(onApplicationPause__, value);
			}
			remove
			{
				onApplicationPause__ = (Action<bool>)Delegate.Remove(onApplicationPause__, value);
			}
		}

		/// <summary>
		/// Handlers are dropped after the call, so a handler added after Start has run is never
		/// invoked.
		/// </summary>
		private void Start()
		{
			if (start__ != null)
			{
				start__(this);
				start__ = null;
			}
		}

		protected virtual void Awake()
		{
			if (awake__ != null)
			{
				awake__(this);
				awake__ = null;
			}
		}

		protected virtual void OnEnable()
		{
			if (onEnable__ != null)
			{
				onEnable__(this);
			}
		}

		protected virtual void OnDisable()
		{
			if (onDisable__ != null)
			{
				onDisable__(this);
			}
		}

		/// <summary>
		/// Handlers run in the order they were added; one that throws stops the rest for that
		/// frame.
		/// </summary>
		protected virtual void Update()
		{
			if (update__ != null)
			{
				update__(this);
			}
		}

		protected virtual void FixedUpdate()
		{
			if (fixedupdate__ != null)
			{
				fixedupdate__(this);
			}
		}

		protected virtual void LateUpdate()
		{
			if (lateUpdate__ != null)
			{
				lateUpdate__(this);
			}
		}

		protected virtual void OnDestroy()
		{
			if (onDestroy__ != null)
			{
				onDestroy__(this);
			}
			if (onClearAttachSound__ != null)
			{
				onClearAttachSound__(this);
			}
		}

		protected virtual void OnApplicationPause(bool pauseStatus)
		{
			if (onApplicationPause__ != null)
			{
				onApplicationPause__(pauseStatus);
			}
		}

		/// <summary>
		/// Lets other code replay a pause change through the same virtual path Unity uses, so
		/// overrides still run.
		/// </summary>
		public void CallOnApplicationPause(bool pause)
		{
			OnApplicationPause(pause);
		}

		/// <summary>
		/// onEnable handlers are not cleared here and stay attached.
		/// </summary>
		public virtual void ClearEvent()
		{
			awake__ = null;
			start__ = null;
			update__ = null;
			fixedupdate__ = null;
			lateUpdate__ = null;
			onDisable__ = null;
			onDestroy__ = null;
			onApplicationPause__ = null;
			onClearAttachSound__ = null;
		}

		/// <summary>
		/// Adds to the destroy-time handlers; ClearEvent is the only way to drop them, and it drops
		/// them all at once.
		/// </summary>
		public void OnClearAttachSound(Action<MonoAdaptor> action)
		{
			onClearAttachSound__ = (Action<MonoAdaptor>)Delegate.Combine(onClearAttachSound__, action);
		}
	}
}
