using UnityEngine;

namespace PC
{
	/// <summary>
	/// The starting tribes' emblem carousel that the tribe view model refers to.
	/// </summary>
	public class PCUIHorizontalCarousel : MonoBehaviour
	{
	}
}
