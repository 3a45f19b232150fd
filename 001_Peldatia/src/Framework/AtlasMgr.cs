using System;
using System.Collections;
using System.Collections.Generic;
using Peldatia.FirmWare;
using UnityEngine;
using UnityEngine.U2D;
using Debug = UnityEngine.Debug;

namespace Peldatia.Framework
{
	public static partial class AtlasMgr
	{
		#region 资源内存管理

		/// <summary>
		/// 已加载图集的信息
		/// </summary>
		static Dictionary<string, SpriteAtlas> AllLoadedAtlases { get; } = new Dictionary<string, SpriteAtlas>();

		/// <summary>
		/// 常驻内存的公共图集名称集合
		/// </summary>
		static List<string> CommonAtlasList { get; set; } = new List<string>();

		/// <summary>
		/// 已经加载图集的引用计数
		/// </summary>
		static Dictionary<string, int> AllLoadedAtlasesReferenceCount { get; } = new Dictionary<string, int>();

		/// <summary>
		/// 一个UI依赖的私有的图集列表
		/// </summary>
		static Dictionary<string, List<string>> ControllerAtlas { get; } = new Dictionary<string, List<string>>();

		/// <summary>
		/// 记录指定图集加载的所有图片信息
		/// </summary>
		static Dictionary<string, Dictionary<string, Sprite>> AllAtlasSpriteLoaded { get; } = new Dictionary<string, Dictionary<string, Sprite>>();

		/// <summary>
		/// 已加载图集中的Sprite名称与图集名称的反向索引
		/// </summary>
		static Dictionary<string, string> SpriteInAtlas { get; } = new Dictionary<string, string>();

		/// <summary>
		/// 加载并常驻一个图集在内存中
		/// </summary>
		/// <param name="callback"></param>
		/// <param name="commonAtlasNames"></param>
		public static void LoadCommonAtlas(Action<int> callback, string[] commonAtlasNames)
		{
			/*为减少包体大小，公共图集放置Common目录应用StreamAsset路径下的资源（Common目录替代AtlasCommon目录）*/
			EngineCoroutine.StartCo(LoadCommonAtlasWithTask(callback, commonAtlasNames));
		}

		/// <summary>
		/// 加载场景资源。
		/// </summary>
		/// <param name="name"></param>
		/// <param name="callback"></param>
		private static void EngineRequestAtlas(string name, Action<SpriteAtlas> callback)
		{
			// Each request starts its own coroutine and load. When one atlas is requested twice
			// before either finishes, only the first to finish is recorded.
			EngineCoroutine.StartCo(WaitAtlasLoaded(name, callback));
		}

		#region 加载场景图集
		/// <summary>
		/// 已加载的场景图集信息
		/// </summary>
		static Dictionary<string, SpriteAtlas> SceneLoadedAtlases { get; } = new Dictionary<string, SpriteAtlas>();

		/// <summary>
		/// 加载并记录场景图集的引用计数
		/// 推荐使用引用计数的加载方式，详见：https://docs.unity3d.com/cn/current/Manual/SpriteManager.html
		/// </summary>
		/// <param name="name">图集名称</param>
		/// <param name="callback">加载完成的回调</param>
		private static void LoadSceneAtlas(string name, Action<SpriteAtlas> callback)
		{
			EngineRequestAtlas(name, callback);
		}
		#endregion

		/// <summary>
		/// 等待图集加载
		/// </summary>
		/// <param name="name"></param>
		/// <param name="callback"></param>
        static IEnumerator WaitAtlasLoaded(string name, Action<SpriteAtlas> callback)
		{
			// The callback gets whatever the loader returns, null included, whether or not the
			// atlas was already recorded.
			bool isDone = false;
			SpriteAtlas result = null;
			LoaderMgr.LoadAsync(AtlasPath(name), Peldatia.Base.LoadingSetting.Instance.GetLoadUi, LoaderMgr.Channel.UI, LoaderMgr.Priority.UI, false, (_, o) =>
			{
				result = o as SpriteAtlas;
				isDone = true;
			});
			yield return new WaitUntil(() => isDone);
			// A newly loaded atlas is recorded with no references, and its sprites are indexed
			// by name for GetSprite.
			if (result != null && !AllLoadedAtlases.ContainsKey(name))
			{
				AllLoadedAtlases[name] = result;
				AllLoadedAtlasesReferenceCount[name] = 0;
				var sprites = new Sprite[result.spriteCount];
				result.GetSprites(sprites);
				var spriteInfo = new Dictionary<string, Sprite>();
				foreach (var sprite in sprites)
				{
					// Sprites from GetSprites carry a "(Clone)" suffix; stripping it makes the
					// keys match the names callers pass. A name found in two atlases maps to the
					// one loaded last.
					string spriteName = sprite.name.Replace("(Clone)", "");
					spriteInfo[spriteName] = sprite;
					SpriteInAtlas[spriteName] = name;
				}
				AllAtlasSpriteLoaded[name] = spriteInfo;
			}
			callback(result);
		}

		static string AtlasPath(string name) => $"Platform/Atlas/{name}.spriteatlas";

		/// <summary>
		/// Loads the common atlases one after another and keeps each one referenced for good. The
		/// callback gets 0 once all are loaded, or -1 at the first that fails.
		/// </summary>
		static IEnumerator LoadCommonAtlasWithTask(Action<int> callback, string[] commonAtlasNames)
		{
			// Atlases load one after another. A failure stops the loop, and atlases loaded before
			// it keep their reference.
			foreach (var name in commonAtlasNames)
			{
				SpriteAtlas atlas = null;
				yield return WaitAtlasLoaded(name, x => atlas = x);
				if (atlas == null)
				{
					callback(-1);
					yield break;
				}
				// The count entry exists because WaitAtlasLoaded records every non-null atlas.
				// Common atlases keep this extra reference, so unloading a view never drops their
				// count to zero.
				AllLoadedAtlasesReferenceCount[name] += 1;
				CommonAtlasList.Add(name);
			}
			callback(0);
		}

		/// <summary>
		/// 加载一个UI专有的小Atlas
		/// </summary>
		/// <param name="uiName">UI的句柄</param>
		/// <param name="atlasNames">小atlas的名称</param>
		/// <param name="onFinsh">加载完成后的回调</param>
		public static void LoadUIPrivateAtlas(string uiName, string[] atlasNames, Action<int> onFinsh)
		{
            // A view with no private atlas is done at once.
            if (atlasNames == null || atlasNames.Length == 0)
            {
                onFinsh(0);
                return;
            }
            // onFinsh fires once, when the last callback comes back, whatever order they return
            // in.
            int loadedCount = 0;
            for (int i = 0; i < atlasNames.Length; i++)
            {
                string atlasName = atlasNames[i];
                string name = atlasName;
                LoadSceneAtlas(atlasName, (x) =>
                {
                    if (!ControllerAtlas.TryGetValue(uiName, out List<string> names))
                    {
                        AllLoadedAtlasesReferenceCount[name] += 1;
                        ControllerAtlas.Add(uiName, new List<string>() { name });
                    }
                    else
                    {
                        AllLoadedAtlasesReferenceCount[name] += 1;
                        names.Add(name);
                    }

                    if (++loadedCount == atlasNames.Length)
                    {
                        onFinsh(0);
                    }
                });
            }
        }

		/// <summary>
		/// 卸载UI依赖的私有图集
		/// </summary>
		/// <param name="uiName"></param>
		public static void UnLoadUIPrivateAtlas(string uiName)
		{
			if (ControllerAtlas.TryGetValue(uiName, out List<string> atlasNames))
			{
				foreach (var name in atlasNames)
				{
					// A count already at zero is skipped, so counts never go negative.
					if (AllLoadedAtlasesReferenceCount[name] <= 0)
						continue;

					AllLoadedAtlasesReferenceCount[name] -= 1;

					// The last reference drops the atlas, its sprite index and the loader's copy
					// together.
					if (AllLoadedAtlasesReferenceCount[name] <= 0)
					{
						AllLoadedAtlasesReferenceCount.Remove(name);
						AllLoadedAtlases.Remove(name);

						//移除掉该图集中的图片信息
						if (AllAtlasSpriteLoaded.TryGetValue(name, out var spriteInfo))
						{
							AllAtlasSpriteLoaded.Remove(name);

							foreach (var spName in spriteInfo.Keys)
								SpriteInAtlas.Remove(spName);
						}

						//卸载AssetBundle中保存的缓存信息
						LoaderMgr.ReleaseAsset(AtlasPath(name));
					}
				}
				// The view's names are dropped with its references, so a view made again does not count them twice.
				ControllerAtlas.Remove(uiName);
			}
		}

		/// <summary>
		/// 判断指定名称的Sprite是否已经被加载出来了
		/// </summary>
		/// <param name="uiName"></param>
		/// <param name="spriteName"></param>
		/// <returns></returns>
		public static bool ContainsSprite(string uiName, string spriteName)
		{
			// True for a sprite in any loaded atlas.
			return SpriteInAtlas.ContainsKey(spriteName);
		}

		/// <summary>
		/// 获取Sprite
		/// </summary>
		/// <param name="spriteName"></param>
		/// <returns></returns>
		public static Sprite GetSprite(string spriteName)
		{
			if (!SpriteInAtlas.TryGetValue(spriteName, out string atlasName))
			{
				Debug.LogError($"{spriteName}不存在任何图集中");
				return null;
			}

			// Every name in SpriteInAtlas belongs to an atlas in AllLoadedAtlases; the two are
			// filled and cleared together.
			SpriteAtlas atlas = AllLoadedAtlases[atlasName];

			Sprite targetSprite = atlas.GetSprite(spriteName);

			return targetSprite;
		}

		/// <summary>
		/// 获取Sprite
		/// </summary>
		/// <param name="spriteName"></param>
		/// <param name="uiName"></param>
		/// <returns></returns>
		public static Sprite GetSprite(string uiName,string spriteName)
		{
			// Same lookup as GetSprite(spriteName).
			if(!SpriteInAtlas.TryGetValue(spriteName,out string atlasName)){
				Debug.LogError($"{spriteName}不存在任何图集中");
				return null;
			}

			SpriteAtlas atlas = AllLoadedAtlases[atlasName];

			Sprite targetSprite = atlas.GetSprite(spriteName);

			return targetSprite;
		}
		#endregion
	}
}
