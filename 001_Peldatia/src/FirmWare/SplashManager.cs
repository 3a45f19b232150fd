/*
 * Holds the splash and loading-screen images as static properties and plays a frame animation on
 * the scene's splash node. The static constructor runs on first use of any member. It finds
 * "SplashNode" and passes it to GlobalTools.DontDestroy. It then builds the frame list from three
 * sources in order: the node Image's own sprite, every texture under Resources
 * "Textures/GameSwitch" in ZimuComparer order, and the first three of "Textures/GameSwitch2".
 * StartGameStartSplash plays these frames in a coroutine on EntryPoint. Destroy removes the node
 * only once CanDestroySplash is true.
 */
using System.Collections;
using System.Collections.Generic;
using Peldatia.FirmWare;
using UnityEngine;
using UnityEngine.UI;

namespace Peldatia.FirmWare
{
    public static class SplashManager
    {
        /// <summary>
        /// 是否可以销毁启动页 true时销毁启动页
        /// 启动页同时用于png加载等待进度条，必须挂载在根Node(main)下面
        /// </summary>
        public static bool CanDestroySplash { get; set; }

        /// <summary>
        /// 竖版启动页
        /// </summary>
        public static Texture2D LoadingBg1 { get; set; }

        /// <summary>
        /// 横版启动页
        /// </summary>
        public static Texture2D LoadingBg2 { get; set; }

        /// <summary>
        /// 家长锁关闭图
        /// </summary>
        public static Sprite BtnClose { get; set; }

        /// <summary>
        /// 家长锁提示图
        /// </summary>
        public static Sprite AgeBg { get; set; }

        /// <summary>
        /// 加载进度条上对应的文字
        /// </summary>
        public static Sprite LoadingTopSprite { get; set; }

        /// <summary>
        /// logo图
        /// </summary>
        public static Sprite LogoSprite { get; set; }

        /// <summary>
        /// 加载进度条图
        /// </summary>
        public static Sprite LoadingBgSprite { get; private set; }

        /// <summary>
        /// 家长锁提示图得icon
        /// </summary>
        public static Sprite AgeIconSprite { get; set; }

        /// <summary>
        /// 健康游戏提示图
        /// </summary>
        public static Sprite HealthSprite { get; set; }

        #region Switch动画
        private const string SplashObjName = "SplashNode";
        private static GameObject LayerSplash { get; set; }
        /// <summary>
        /// Frames in play order; index 0 is the sprite the node's Image had in the scene.
        /// </summary>
        private static List<Sprite> GameStartSplash { get; set; }
        private static Image SplashComponent { get; set; }
        #endregion

        /// <summary>
        /// For single-side games the coroutine starts from a TimerMgr start callback 0.3 seconds
        /// later on its real-time clock; otherwise it starts at once. The static constructor must
        /// have found the splash node, since the frame list and Image stay null without it.
        /// </summary>
        internal static void StartGameStartSplash()
        {
            if (RuntimeState.Instance.Config.GameType is (int)GameType.SingleSide)
            {
                TimerMgr.StartTimeTick(0.3f, (t) => { EntryPoint.GetInstance.StartCoroutine(RealStartGameStartSplash()); }, true);
            }
            else
            {
                EntryPoint.GetInstance.StartCoroutine(RealStartGameStartSplash());
            }
        }

        /// <summary>
        /// Holds each frame for a span summed from Time.deltaTime, so frame times follow timescale:
        /// indexes 0 to 2 about one second each, later ones about half a second, then the Image is
        /// left empty. With four GameSwitch textures the list has 1 + 4 + 3 = 8 frames, shown for
        /// about 3 + 5 times 0.5 = 5.5 seconds.
        /// </summary>
        private static IEnumerator RealStartGameStartSplash()
        {
            for (int i = 0; i < GameStartSplash.Count; i++)
            {
                float splashTimer = 0;
                if (i < 3)
                {
                    while (splashTimer < 1)
                    {
                        SplashComponent.sprite = GameStartSplash[i];
                        splashTimer += Time.deltaTime * 1;
                        yield return 1;
                    }
                }
                else
                {
                    while (splashTimer < 0.5f)
                    {
                        SplashComponent.sprite = GameStartSplash[i];
                        splashTimer += Time.deltaTime * 1;
                        yield return 1;
                    }
                }
            }
            SplashComponent.sprite = null;
        }

        /// <summary>
        /// Does nothing until CanDestroySplash is set; clearing the flag afterwards makes later
        /// calls return early.
        /// </summary>
        private static void Destroy()
        {
            if (!CanDestroySplash)
            {
                return;
            }

            GlobalTools.DestroyObject(LayerSplash);
            CanDestroySplash = false;
        }

        static SplashManager()
        {
            if (string.IsNullOrEmpty(RuntimeState.Instance.Config.AppID))
            {
                Debug.LogError("建议在Unitysdk/Resources/GameConfig中配置AppId");
            }
            LayerSplash = GameObject.Find(SplashObjName);
            GlobalTools.DontDestroy(LayerSplash);
            // Without the node the constructor stops here, leaving the frame list and Image null
            // and the sprite properties as they were.
            if (!LayerSplash) return;
            SplashComponent = LayerSplash.GetComponentInChildren<Image>(true);
            GameStartSplash = new List<Sprite>();
            GameStartSplash.Add(SplashComponent.sprite);
            Texture2D[] images = Resources.LoadAll<Texture2D>("Textures/GameSwitch");
            Texture2D[] images2 = Resources.LoadAll<Texture2D>("Textures/GameSwitch2");
            System.Array.Sort(images, new ZimuComparer());
            System.Array.Sort(images2, new ZimuComparer());
            foreach (var item in images)
            {
                GameStartSplash.Add(Texture2D2Sprite(item));
            }
            // GameSwitch2 must hold at least three textures; fewer makes these indexes throw.
            GameStartSplash.Add(Texture2D2Sprite(images2[0]));
            GameStartSplash.Add(Texture2D2Sprite(images2[1]));
            GameStartSplash.Add(Texture2D2Sprite(images2[2]));
            // Clearing the sprite hides the splash until playback starts; preserveAspect keeps
            // frames of other proportions from being stretched.
            SplashComponent.sprite = null;
            SplashComponent.preserveAspect = true;

            // The logo texture sets LoadingBgSprite and, if nothing set it first, LogoSprite. When
            // the texture is absent LoadingBgSprite stays null, and the fallbacks below then
            // assign null.
            Texture2D ss = Resources.Load<Texture2D>("Textures/loading/logo");
            if (ss)
            {
                LoadingBgSprite = Texture2D2Sprite(ss);
                if (!LogoSprite) LogoSprite = Texture2D2Sprite(ss);
            }
            if (!LoadingBgSprite) BtnClose = LoadingBgSprite;
            if (!LoadingTopSprite) LoadingTopSprite = LoadingBgSprite;
            if (!LogoSprite) AgeIconSprite = LoadingBgSprite;
            // Any of these sprites still unset at this point takes LoadingBgSprite.
            if (!BtnClose) BtnClose = LoadingBgSprite;
            if (!AgeBg) AgeBg = LoadingBgSprite;
            if (!LoadingTopSprite) LoadingTopSprite = LoadingBgSprite;
            if (!LogoSprite) LogoSprite = LoadingBgSprite;
            if (!AgeIconSprite) AgeIconSprite = LoadingBgSprite;
            if (!HealthSprite) HealthSprite = LoadingBgSprite;
        }

        /// <summary>
        /// The EntryPoint.GetInstance result is discarded; only the access matters, after which
        /// callback runs synchronously.
        /// </summary>
        internal static void LoadSplash(System.Action callback)
        {
            _ = EntryPoint.GetInstance;
            callback();
        }


        /// <summary>
        /// Builds a sprite over the whole texture with its pivot at the bottom-left corner; a null
        /// or destroyed texture gives null.
        /// </summary>
        private static Sprite Texture2D2Sprite(Texture2D tex)
        {
            if (tex)
                return Sprite.Create(tex, new(0, 0, tex.width, tex.height), Vector2.zero);
            else
                return null;
        }
    }
}
