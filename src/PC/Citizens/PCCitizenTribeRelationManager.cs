using VM;

namespace PC.Citizens
{
    public class PCCitizenTribeRelationManager : VMSerializableScriptableObject
    {
    }
}
