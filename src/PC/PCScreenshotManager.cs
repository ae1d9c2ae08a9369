using System;
using UnityEngine;

namespace PC
{
	/// <summary>
	/// Takes the map picture a save keeps in its meta, through the UI-free map camera when the
	/// screen is covered.
	/// </summary>
	public class PCScreenshotManager : MonoBehaviour
	{
		public Camera MapCamera;

		public void ToggleMapCamera(bool on) => MapCamera.enabled = on;

		/// <summary>
		/// The capture as Base64 PNG: of the screen as it is, or else of the map camera, which is
		/// switched off again afterwards.
		/// </summary>
		public string GetMapScreenshotData(bool captureScreen)
		{
			ToggleMapCamera(!captureScreen);
			Texture2D capture = ScreenCapture.CaptureScreenshotAsTexture();
			ToggleMapCamera(false);
			string data = Convert.ToBase64String(capture.EncodeToPNG());
			Destroy(capture);
			return data;
		}
	}
}
