using VM;

namespace PC.Citizens
{
    public class PCCitizenScheduleManager : VMSerializableScriptableObject
    {
    }
}
