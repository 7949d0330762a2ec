// Stand-in for UnityEngine.AudioSource (Unity engine): whether it plays, kept as state; nothing is heard.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        /// <summary>
        /// True from Play until Stop.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        /// <summary>
        /// A one-shot sound does not change isPlaying; nothing is heard.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot)
        {
        }
    }
}
