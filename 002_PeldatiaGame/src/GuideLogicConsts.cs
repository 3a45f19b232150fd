namespace Peldatia.Game
{
    /// <summary>
    /// tGuideLogic.uiClikCondition: the click area fits the target, or covers the screen.
    /// </summary>
    public static class GuideClickCond
    {
        public const int TargetRect = 0;
        public const int Screen = 1;
    }

    /// <summary>
    /// tGuideLogic.uiDragCondition: 0 drops inside the target circle; from 1 up the drag waits for a
    /// GuideLogicConditionEvent of that type.
    /// </summary>
    public static class GuideDragCond
    {
        public const int OneOne = 0;
        public const int SecondOne = 1;
    }

    /// <summary>
    /// tGuideLogic.maskAutoSize: 1 sizes the mask to the target.
    /// </summary>
    public static class GuideMaskAutoSize
    {
        public const int Yes = 1;
    }

    /// <summary>
    /// tGuideLogic.effectPosType: the space of an effect position; other values are screen
    /// positions.
    /// </summary>
    public static class GuideEffectPosType
    {
        public const uint World = 0;
        public const uint TargetLocalRelatived = 1;
        public const uint SelfLocalRelatived = 2;
    }

    /// <summary>
    /// State names and animation events of the drag hint effect.
    /// </summary>
    public static class GuideDragEffectAnimState
    {
        public const string Start = "Start";
        public const string StartFinish = "StartFinish";
        public const string End = "End";
        public const string EndFinish = "EndFinish";
    }
}
