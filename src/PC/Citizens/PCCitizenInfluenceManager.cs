using VM;

namespace PC.Citizens
{
    public class PCCitizenInfluenceManager : VMSerializableScriptableObject
    {
    }
}
