/*
 * Loads a saved game by first calling the game manager's PreInitialize and then handing the
 * caller's callback to the serialization manager's Load.
 */
using VM;
using System;
using Zenject;

namespace PC.Commands
{
    public class PCGameLoadCommand : PCScriptableObjectWithFactory<PCGameLoadCommand>
    {
        [Inject]
        public PCGameManager GameManager;
        [Inject]
        public VMSerializationManager SerializationManager;

        public void Run(Action onGameLoaded)
        {
            GameManager.PreInitialize();
            SerializationManager.Load(onGameLoaded);
        }
    }
}
