/*
 * Binds a Tip-layer settings popup to its prefab and wraps the music and sound switches in small
 * helper objects. OnInited resolves each widget under RootPanel or Go_ResetTips after base
 * initialisation. It then builds one SettingToggleBtn per switch from the resolved buttons'
 * GameObjects. At construction each SettingToggleBtn caches the button with its RectTransform and
 * Image, plus the Image and RectTransform of a child named block, so callers reach the switch
 * parts without further lookups.
 */
using Peldatia.Framework;
using Peldatia.FirmWare;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Peldatia.Game
{
    public class UISettingView : View
    {
        /// <summary>
        /// Both wrappers have no initialiser and stay null until the end of OnInited creates them.
        /// </summary>
        public SettingToggleBtn musicToggleBtn;
        public SettingToggleBtn soundToggleBtn;
        public EventAdaptor btn_close;
        public GameObject go_top;
        public GameObject go_middle;
        public GameObject go_music;
        public EventAdaptor btn_music;
        public GameObject go_sound;
        public EventAdaptor btn_sound;
        public GameObject go_bottom;
        public GameObject go_language;
        public EventAdaptor btn_language;
        public GameObject go_social;
        public EventAdaptor btn_tikTok;
        public EventAdaptor btn_ig;
        public EventAdaptor btn_fb;
        public GameObject go_reset;
        public EventAdaptor btn_reset;
        public GameObject go_id;
        public TextMeshProUGUI tx_userId;
        public GameObject go_protocol;
        public EventAdaptor btn_protocol;
        public GameObject go_resetTips;
        public EventAdaptor btn_closeReset;
        public EventAdaptor btn_sureReset;
        public override eCachePriority CachePriority { get { return eCachePriority.GAME; } }
        public override eVIEW_ID   ViewId => eVIEW_ID.SETTING_VIEW;
        public override eUILayerType LayerType => eUILayerType.Tip;
        public override string[] UGUIAtalsNames => new string[] { "Setting" };
        public override void OnInited()
        {
            base.OnInited();
            btn_close = ViewRoot.FindByType<EventAdaptor>("Btn_Close");
            go_top = ViewRoot.FindByPath("RootPanel/Go_Top");
            go_middle = ViewRoot.FindByPath("RootPanel/Go_Middle");
            go_music = ViewRoot.FindByPath("RootPanel/Go_Middle/Go_Music");
            btn_music = ViewRoot.FindByType<EventAdaptor>("RootPanel/Go_Middle/Go_Music/Btn_Music");
            go_sound = ViewRoot.FindByPath("RootPanel/Go_Middle/Go_Sound");
            btn_sound = ViewRoot.FindByType<EventAdaptor>("RootPanel/Go_Middle/Go_Sound/Btn_Sound");
            go_bottom = ViewRoot.FindByPath("RootPanel/Go_Bottom");
            go_language = ViewRoot.FindByPath("RootPanel/Go_Bottom/Go_Language");
            btn_language = ViewRoot.FindByType<EventAdaptor>("RootPanel/Go_Bottom/Go_Language/Btn_Language");
            go_social = ViewRoot.FindByPath("RootPanel/Go_Bottom/Go_Social");
            btn_tikTok = ViewRoot.FindByType<EventAdaptor>("RootPanel/Go_Bottom/Go_Social/Btn_TikTok");
            btn_ig = ViewRoot.FindByType<EventAdaptor>("RootPanel/Go_Bottom/Go_Social/Btn_Ig");
            btn_fb = ViewRoot.FindByType<EventAdaptor>("RootPanel/Go_Bottom/Go_Social/Btn_Fb");
            go_reset = ViewRoot.FindByPath("RootPanel/Go_Bottom/Go_Reset");
            btn_reset = ViewRoot.FindByType<EventAdaptor>("RootPanel/Go_Bottom/Go_Reset/Btn_Reset");
            go_id = ViewRoot.FindByPath("RootPanel/Go_Bottom/Go_Id");
            tx_userId = ViewRoot.FindByType<TextMeshProUGUI>("RootPanel/Go_Bottom/Go_Id/Tx_UserId");
            go_protocol = ViewRoot.FindByPath("RootPanel/Go_Bottom/Go_Protocol");
            btn_protocol = ViewRoot.FindByType<EventAdaptor>("RootPanel/Go_Bottom/Go_Protocol/Btn_Protocol");
            // Go_ResetTips is a root-level sibling of RootPanel, outside it, and carries its own
            // Btn_CloseReset and Btn_SureReset.
            go_resetTips = ViewRoot.FindByPath("Go_ResetTips");
            btn_closeReset = ViewRoot.FindByType<EventAdaptor>("Go_ResetTips/Btn_CloseReset");
            btn_sureReset = ViewRoot.FindByType<EventAdaptor>("Go_ResetTips/Btn_SureReset");

            // These two lines must follow the lookups of btn_music and btn_sound, because each
            // constructor call dereferences the button to pass in its gameObject.
            musicToggleBtn = new SettingToggleBtn(btn_music.gameObject);
            soundToggleBtn = new SettingToggleBtn(btn_sound.gameObject);
        }
    }

    /// <summary>
    /// Every property has a private setter and is assigned once in the constructor, so the
    /// wrapper's references do not change after it is built.
    /// </summary>
    public class SettingToggleBtn
    {
        public GameObject Root { get; private set; }
        public EventAdaptor Btn { get; private set; }
        public RectTransform RectImg { get; private set; }
        public Image BgImg { get; private set; }
        public Image ImgBlock { get; private set; }
        public RectTransform BlockRectImg { get; private set; }
        
        public SettingToggleBtn(GameObject root)
        {
            Root = root;
            // Btn comes from root itself, and RectImg and BgImg are read from Btn's GameObject,
            // which is root, so all three live on the same object.
            Btn = root.GetComponent<EventAdaptor>();
            RectImg = Btn.GetComponent<RectTransform>();
            // ImgBlock has to be resolved before BlockRectImg, which is read from it; the child
            // must be named block.
            ImgBlock = root.FindByType<Image>("block");
            BgImg = Btn.GetComponent<Image>();
            BlockRectImg = ImgBlock.GetComponent<RectTransform>();
        }
    }
}
