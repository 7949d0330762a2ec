/*
 * Holds sound and notification switches that LocalOptionsMain saves as JSON; each defaults to true
 * except NotificationsVibration.
 */
using UnityEngine;

namespace LocalOptions.Classes
{
    public class LocalOptionsClass
    {
        public bool MusicToggle = true;
        public bool SoundToggle = true;
        public bool NotificationsToggle = true;
        public bool NotificationsVibration;
        public bool NotificationsSound = true;

    }
}
