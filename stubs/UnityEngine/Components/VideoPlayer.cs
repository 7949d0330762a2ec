// Stand-in for UnityEngine.Video.VideoPlayer (Unity engine): the video's url and play state; nothing is loaded or shown.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public string url = "";

        public bool isPrepared { get; private set; }

        public bool isPlaying { get; private set; }

        /// <summary>
        /// Nothing to load, so the video is ready at once.
        /// </summary>
        public void Prepare()
        {
            isPrepared = true;
        }

        public void Play()
        {
            isPrepared = true;
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
            isPrepared = false;
        }
    }
}
