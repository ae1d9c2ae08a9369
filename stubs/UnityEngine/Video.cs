// Stand-in for the Unity engine (not rebuilt): a video player that plays a clip for its length.
namespace UnityEngine.Video
{
    /// <summary>A blank clip; its length is the only thing played.</summary>
    public class VideoClip : Object
    {
        public double length;
    }

    public class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public VideoClip clip { get; set; }
        public RenderTexture targetTexture { get; set; }
        public bool isPlaying { get; private set; }
        public double time { get; private set; }
        public event EventHandler loopPointReached;

        public void Play()
        {
            isPlaying = true;
            time = 0;
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }

        /// <summary>Raises loopPointReached once the clip's length has played.</summary>
        private void Update()
        {
            if (!isPlaying)
            {
                return;
            }

            time += Time.unscaledDeltaTime;
            if (clip == null || time >= clip.length)
            {
                Stop();
                loopPointReached?.Invoke(this);
            }
        }
    }
}
