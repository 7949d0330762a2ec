/*
 * Plays game audio through the three sources of a shared static AudioController. Controller must
 * be assigned before these methods reach it, or they throw NullReferenceException.
 */
using UnityEngine;

namespace Audio
{
    public class AudioMain
    {

        public static AudioController Controller = null;
        public static void PlayUISound(string Sound)
        {

            if (LocalOptions.LocalOptionsMain.LocalSettings.SoundToggle == false)
            {
                return;
            }

            // A UI sound requested while the UI source is still playing is dropped, not queued.
            // PlaySound treats the sound source the same way.
            if (Controller.UISource.isPlaying)
            {
                return;
            }

            AudioClip LocalSound = ResourcesLoader.Loader.Load("Audio/UI/" + Sound, typeof(AudioClip)) as AudioClip;
            Controller.UISource.PlayOneShot(LocalSound);
        }

        public static void PlaySound(string Sound)
        {

            if (LocalOptions.LocalOptionsMain.LocalSettings.SoundToggle == false)
            {
                return;
            }

            if (Controller.SoundSource.isPlaying)
            {
                return;
            }

            AudioClip LocalSound = ResourcesLoader.Loader.Load("Audio/Sound/" + Sound, typeof(AudioClip)) as AudioClip;
            Controller.SoundSource.PlayOneShot(LocalSound);
        }


        public static void StopMusic()
        {
            Controller.MusicSource.Stop();
        }


        /// <summary>
        /// Music is not gated by SoundToggle here. A call made while the track is already playing
        /// does not restart it.
        /// </summary>
        public static void PlayMusic()
        {
            if (Controller.MusicSource.isPlaying)
            {
                return;
            }

            Controller.MusicSource.Play();
        }
    }
}
