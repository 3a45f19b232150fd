namespace Peldatia.FirmWare.AF
{
    public static class GameController
    {
        /// <summary>
        /// Set once the entry scene's UI is up; before that dialogs open without a scene.
        /// </summary>
        public static bool EntrySceneInited { get; set; }
    }
}
