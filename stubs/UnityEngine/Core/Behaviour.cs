// Stand-in for UnityEngine.Behaviour (Unity engine): a component that can be enabled and disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        [SerializeField]
        private bool enabledValue = true;

        /// <summary>
        /// Turning a MonoBehaviour on or off on an active object calls its OnEnable / OnDisable.
        /// </summary>
        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value)
                {
                    return;
                }
                enabledValue = value;
                MonoBehaviour behaviour = this as MonoBehaviour;
                if (behaviour != null)
                {
                    Lifecycle.EnabledChanged(behaviour);
                }
            }
        }
    }
}
