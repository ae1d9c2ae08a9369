using VM;

namespace PC
{
	public class PCExecutorsManager : VMSerializableScriptableObject
	{
	}
}
