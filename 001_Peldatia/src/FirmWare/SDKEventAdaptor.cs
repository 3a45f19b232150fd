/*
 * Forwards Unity's application focus changes to onApplicationFocus when a delegate is set.
 */
using System;
using UnityEngine;
namespace Peldatia.FirmWare
{
	public class SDKEventAdaptor : MonoBehaviour
	{
		public Action<bool> onApplicationFocus;

		private void OnApplicationFocus(bool focus)
		{
			if (onApplicationFocus != null)
			{
				onApplicationFocus(focus);
			}
		}
	}
}
