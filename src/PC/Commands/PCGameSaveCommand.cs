/*
 * Saves the game as a manual save under one fixed name, "TestSave", and passes the caller's
 * callback through to the serialization manager.
 */
using VM;
using System;
using Zenject;

namespace PC.Commands
{
    public class PCGameSaveCommand : PCScriptableObjectWithFactory<PCGameSaveCommand>
    {
        [Inject]
        public PCGameManager GameManager;
        [Inject]
        public VMSerializationManager SerializationManager;

        public void Run(Action onSaved)
        {
            SerializationManager.Save("TestSave", ESaveType.Manual, onSaved);
        }
    }
}
