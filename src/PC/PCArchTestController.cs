using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace PC
{
	/// <summary>
	/// Runs the architecture test: while it lives, games load the arch-test scene as their terrain.
	/// Opened by itself, its scene brings up the main scene.
	/// </summary>
	public class PCArchTestController : MonoBehaviour
	{
		public static PCArchTestController Instance { get; private set; }

		[Inject] private PCGameManager GameManager;

		/// <summary>
		/// The scenes of the test.
		/// </summary>
		public List<string> SceneNames = new List<string>();

		private void Awake()
		{
			if (!SceneManager.GetSceneByName(GameManager.MainScene).isLoaded)
			{
				SceneManager.LoadSceneAsync(GameManager.MainScene, LoadSceneMode.Additive);
			}
		}

		public void Initialize() => Instance = this;
	}
}
