/*
 * Guide step that adds nothing to the shared base behaviour.
 */
namespace Peldatia.Game
{
    public class GuideLogic_DragJump : GuideLogic_Base
    {
    }
}
