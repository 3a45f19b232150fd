/*
 * Static entry point to the native bridge. On first use, Current creates one NativeImpl and reuses
 * it afterwards: it checks for Android, iOS and WebGL in that order, picks the matching subclass,
 * and falls back to the base class. The other methods forward to it.
 */
using System;
using UnityEngine;
namespace Peldatia.FirmWare
{
	public static class NativeMgr
	{
		private static NativeImpl _impl;

		public static NativeImpl Current
		{
			get
			{
				if (_impl != null)
				{
					return _impl;
				}
				if (CommonUtility.IsAndroid)
				{
					_impl = new DefaultNativeImpl();
				}
				else if (CommonUtility.IsIOS)
				{
					_impl = new IosNativeImpl();
				}
				else if (CommonUtility.IsWebGL)
				{
					_impl = new WebGLNativeImpl();
				}
				else
				{
					_impl = new NativeImpl();
				}
				return _impl;
			}
		}

		/// <summary>
		/// Each call replaces Current.adCallback, so only the latest ad's callback is kept. The ad
		/// config is empty, and the singleton root's name is passed as the callback object.
		/// </summary>
		public static void PlayAD(ADType adType, string businessId, string businessName, long cashNum, Action<NativeCallbackObject> callback)
		{
			Current.adCallback = callback;
			Current.PlayAdvertising((int)adType, "", SingletonRoot.Root.name, businessId);
		}

		public static void PlayBannerAd(bool show)
		{
			Current.PlayBannerAd(show);
		}

		public static void Pay(string iapId, int price, Action<NativeCallbackObject> callback, string productName = "")
		{
			Current.Pay(iapId, price, callback, productName);
		}

		public static void ShowKeyBoard(Action<string> onValueChange, Action onKeybroadHide)
		{
			Current.ShowKeyboard(onValueChange, onKeybroadHide);
		}

		public static void HideKeyBoard()
		{
			Current.HideKeyBoard();
		}

		public static void CheckText(string txt, Action onFail, Action<string> onComplete)
		{
			Current.CheckText(txt, onFail, onComplete);
		}

		public static bool ShareAppMessage()
		{
			return Current.ShareAppMessage();
		}

		/// <summary>
		/// isDeleteData is ignored; Application.Quit does nothing in the Unity editor.
		/// </summary>
		public static void Exit(bool isDeleteData = false)
		{
			Application.Quit();
		}
	}
}
