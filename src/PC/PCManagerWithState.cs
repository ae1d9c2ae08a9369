using VM;

namespace PC
{
	/// <summary>
	/// Base of the game's manager assets: the lifecycle hooks the game manager calls, each empty
	/// until a manager has work for it.
	/// </summary>
	public abstract class PCManager : VMSerializableScriptableObject
	{
		public virtual void Initialize()
		{
		}

		public virtual void Initialize(PCGameManager gameManager) => Initialize();

		public virtual void LateInitialize()
		{
		}

		public virtual void OnGameLoaded()
		{
		}
	}

	/// <summary>
	/// A manager whose runtime data lives in a fresh TState root, made before every new game and
	/// every load, so the save holds the state and not the asset.
	/// </summary>
	public abstract class PCManagerWithState<TState> : PCManager where TState : VMSerializableScriptableObject
	{
		protected TState State;

		public virtual TState PreInitialize() => State = GenericFactory.Create<TState>(this);

		public TState GetState() => State;
	}

	/// <summary>
	/// An object that creates and injects further objects through its factory.
	/// </summary>
	public abstract class PCScriptableObjectWithFactory<T> : VMSerializableScriptableObject where T : PCScriptableObjectWithFactory<T>
	{
	}
}
