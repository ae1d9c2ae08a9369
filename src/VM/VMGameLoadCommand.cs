using System;
using System.Collections;
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using Zenject;
using Debug = UnityEngine.Debug;

namespace VM
{
    /// <summary>
    /// Reads a save into the fresh roots of the provider, over several frames.
    /// </summary>
    public class VMGameLoadCommand : VMSaveLoadCommandAbstract
    {
        private const int RootsPerFrame = 8;

        [Inject] private VMSerializationController Controller;
        [Inject] private ISerializableRootsProvider RootsProvider;

        /// <summary>
        /// Progress from 0 to 1.
        /// </summary>
        public event Action<float> EventLoadingProgress;

        public bool IsDone { get; private set; }

        /// <summary>
        /// Parses the file, then fills the roots a few per frame; then IsDone and onLoaded. A file that
        /// is missing or can't be read is logged and ends in HandleLoadingError, without onLoaded.
        /// </summary>
        public void Run(string relativePath, Action onLoaded, Stopwatch watch)
        {
            IsDone = false;
            Controller.StartCoroutine(LoadCoroutine(relativePath, onLoaded));
        }

        private IEnumerator LoadCoroutine(string relativePath, Action onLoaded)
        {
            EventLoadingProgress?.Invoke(0f);
            yield return null;

            JArray entries = null;
            var reader = new VMSaveSerializer(RootsProvider, GenericFactory);
            if (!TryRun(relativePath, () => entries = VMSaveSerializer.ReadRootEntries(GetFullPath(relativePath))))
            {
                yield break;
            }

            for (int i = 0; i < entries.Count; i++)
            {
                if (!TryRun(relativePath, () => reader.ReadRoot(entries[i])))
                {
                    yield break;
                }

                EventLoadingProgress?.Invoke((i + 1f) / entries.Count);
                if ((i + 1) % RootsPerFrame == 0 && i + 1 < entries.Count)
                {
                    yield return null;
                }
            }

            IsDone = true;
            EventLoadingProgress?.Invoke(1f);
            onLoaded?.Invoke();
        }

        private bool TryRun(string relativePath, Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("VMGameLoadCommand: can't load [" + relativePath + "]: " + e.Message);
                RootsProvider.HandleLoadingError();
                return false;
            }
        }
    }
}
