/*
 * Lazily creates one GameObject that is kept across scene loads; Unity's null check recreates it
 * if it was destroyed.
 */
using UnityEngine;
namespace Peldatia.FirmWare
{
	public static class SingletonRoot
	{
		private static GameObject _root;

		public static GameObject Root
		{
			get
			{
				if (_root == null)
				{
					_root = new GameObject("SingletonRoot");
					Object.DontDestroyOnLoad(_root);
				}
				return _root;
			}
		}
	}
}
