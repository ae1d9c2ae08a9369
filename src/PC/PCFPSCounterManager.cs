using Plugins.UnityHeatmap.Scripts.Classes;
using TMPro;
using UnityEngine;

namespace PC
{
	/// <summary>
	/// The FPS overlay: the counter's frames per second on a text, shown or hidden.
	/// </summary>
	public class PCFPSCounterManager : MonoBehaviour
	{
		private TextMeshProUGUI Overlay;

		public void ToggleFPSCounter()
		{
			if (!Overlay)
			{
				Overlay = new GameObject("FPSCounter").AddComponent<TextMeshProUGUI>();
				Overlay.transform.SetParent(transform, false);
				Overlay.gameObject.SetActive(false);
			}

			Overlay.gameObject.SetActive(!Overlay.gameObject.activeSelf);
		}

		private void LateUpdate()
		{
			if (Overlay && Overlay.gameObject.activeSelf && FPSCounter.Instance)
			{
				Overlay.text = "FPS " + FPSCounter.Instance.FPS.ToString("0");
			}
		}
	}
}
