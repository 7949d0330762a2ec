/*
 * Registers the scene's music, UI and sound sources with AudioMain at Awake, and stops the music
 * at once when the saved music setting is off.
 */
namespace Audio
{
    using UnityEngine;
    using LocalOptions;

    public class AudioController : MonoBehaviour
    {
        public AudioSource MusicSource;
        public AudioSource UISource;
        public AudioSource SoundSource;

        private void Awake()
        {
            Audio.AudioMain.Controller = this;

            if (!LocalOptions.LocalOptionsMain.LocalSettings.MusicToggle)
                Audio.AudioMain.StopMusic();
        }
    }
}
