using System;

namespace Peldatia.FirmWare.AF
{
    public class ShowConfirmDialogInfo
    {
        public string title;

        public string content;

        public bool showcancal;

        public string confirm;

        public Action confirmCall;

        public string cancel;
    }

    /// <summary>
    /// A UI scene of the native layer; dialogs opened in one belong to it.
    /// </summary>
    public class UISceneBase
    {
    }

    public static class SceneManager
    {
        public static UISceneBase CurrScene { get; set; }
    }

    public static class UIPanelManager
    {
        /// <summary>
        /// Opens the confirm dialog through SystemTips; its button runs confirmCall.
        /// </summary>
        public static void ShowConfirmDialog(ShowConfirmDialogInfo info, UISceneBase scene = null)
        {
            SystemTips.ShowTips(info.title, info.content, info.confirm, info.confirmCall);
        }
    }
}
