/*
 * Declares the usage slots manager as a serializable scriptable object without members.
 */
using VM;

namespace PC.Buildings
{
    public class PCUsageSlotsManager : VMSerializableScriptableObject
    {
    }
}
