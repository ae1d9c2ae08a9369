using UnityEngine;

namespace PC
{
	/// <summary>
	/// A block of resources painted on the terrain by the resource painter.
	/// </summary>
	public class ResourcesBlockComponent : MonoBehaviour
	{
	}
}
