// Stand-in for UnityEngine.AudioSource (Unity engine): whether it plays, kept as state; nothing is heard.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        /// <summary>
        /// True from Play (with a clip to play) until Stop.
        /// </summary>
        public bool isPlaying { get; private set; }

        /// <summary>
        /// The sound Play plays; without one, Play does nothing.
        /// </summary>
        public AudioClip clip { get; set; }

        /// <summary>
        /// As in Unity, true by default: the source plays when its scene or prefab clone wakes.
        /// </summary>
        public bool playOnAwake { get; set; } = true;

        public void Play()
        {
            isPlaying = clip != null;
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
