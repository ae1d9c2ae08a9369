// Stand-in for the UnityHeatmap plugin's FPS counter (outside code): frames per second from the frame times, written to a file on demand.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Plugins.UnityHeatmap.Scripts.Classes
{
    public class FPSCounter : MonoBehaviour
    {
        private readonly Queue<float> FrameTimes = new Queue<float>();
        private StreamWriter Writer;

        public static FPSCounter Instance { get; private set; }

        /// <summary>Frames per second over the last 60 frames.</summary>
        public float FPS { get; private set; }

        /// <summary>Starts or stops writing a <c>frame,fps</c> sample each frame to fps.csv in persistentDataPath.</summary>
        public void ToggleWritingFile()
        {
            if (Writer != null)
            {
                Writer.Dispose();
                Writer = null;
                Debug.Log("FPS samples stopped");
                return;
            }

            Writer = new StreamWriter(Path.Combine(Application.persistentDataPath, "fps.csv"), true) { AutoFlush = true };
            Debug.Log("FPS samples written to fps.csv");
        }

        private void Awake() => Instance = this;

        private void Update()
        {
            FrameTimes.Enqueue(Time.unscaledDeltaTime);
            if (FrameTimes.Count > 60)
            {
                FrameTimes.Dequeue();
            }

            FPS = FrameTimes.Count / Mathf.Max(FrameTimes.Sum(), 1e-6f);
            Writer?.WriteLine(Time.frameCount + "," + FPS.ToString("0.0", CultureInfo.InvariantCulture));
        }

        private void OnDestroy()
        {
            Writer?.Dispose();
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
