using UnityEngine;

namespace PC
{
	/// <summary>
	/// The starting tribes' emblem carousel; PCStartingTribesViewModel moves its selection.
	/// </summary>
	public class PCUIHorizontalCarousel : MonoBehaviour
	{
	}
}
