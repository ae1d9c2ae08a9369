using UnityEngine;
using Zenject;

namespace PC
{
	/// <summary>
	/// The main scene's start: hands its lifecycle to the game manager and late-initializes a new
	/// game once it is initialized.
	/// </summary>
	public class PCMainSceneInitializer : MonoBehaviour
	{
		[Inject] private PCGameManager GameManager;

		private void Awake()
		{
			GameManager.AddOnGameInitializedListener(GameManager.GameLateInitialize);
			GameManager.OnMainSceneInitialized();
		}

		private void OnDestroy()
		{
			GameManager.RemoveOnGameInitializedListener(GameManager.GameLateInitialize);
			GameManager.OnMainSceneDestroyed();
		}

		private void OnApplicationQuit() => GameManager.OnApplicationQuit();
	}
}
