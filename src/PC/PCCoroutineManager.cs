using System.Collections;
using UnityEngine;

namespace PC
{
	/// <summary>
	/// Runs the game's coroutines on the persistent services object, so scene changes don't stop them.
	/// </summary>
	public class PCCoroutineManager : MonoBehaviour
	{
		/// <summary>
		/// Logs each coroutine started and cancelled.
		/// </summary>
		public bool DebugMode;

		public Coroutine CreateCoroutine(IEnumerator routine)
		{
			if (DebugMode)
			{
				Debug.Log("PCCoroutineManager: start " + routine);
			}

			return StartCoroutine(routine);
		}

		public void CancelCoroutine(IEnumerator routine)
		{
			if (DebugMode)
			{
				Debug.Log("PCCoroutineManager: cancel " + routine);
			}

			StopCoroutine(routine);
		}
	}
}
