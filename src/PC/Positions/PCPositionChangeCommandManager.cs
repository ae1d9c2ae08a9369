/*
 * A serializable object type that declares no members of its own.
 */
using VM;

namespace PC.Positions
{
    public class PCPositionChangeCommandManager : VMSerializableScriptableObject
    {
    }
}
