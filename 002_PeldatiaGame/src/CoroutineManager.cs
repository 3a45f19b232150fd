using Peldatia.FirmWare;

namespace Peldatia.Game
{
    /// <summary>
    /// Runs the coroutines of code that is no MonoBehaviour itself (guide logic and bubbles), through
    /// the StartCoroutine and StopCoroutine it inherits.
    /// </summary>
    public class CoroutineManager : SingletonBehaviour<CoroutineManager>
    {
    }
}
