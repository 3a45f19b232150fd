/*
 * A contract for objects that report an int capacity level and can be cleared.
 */
namespace Peldatia.Framework;

public interface ICapacitible
{
    public int capacityLevel { get; }
    public void Clear();
}
