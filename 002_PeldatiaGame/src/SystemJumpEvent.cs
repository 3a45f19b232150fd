/*
 * Declares a system jump event that carries no data.
 */
namespace Peldatia.Game
{
    public class SystemJumpEvent : Event
    {
        
    }
}
