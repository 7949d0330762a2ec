/*
 * Each call to OpenClose flips its own GameObject between active and inactive, for example so a
 * button can show or hide it.
 */
using UnityEngine;

namespace GuildsSystem.UI
{
    public class AdditionalLine : MonoBehaviour
    {
        public void OpenClose()
        {
            if (!this.gameObject.activeSelf)
            {

                this.gameObject.SetActive(true);

            }
            else if (this.gameObject.activeSelf)
            {
                this.gameObject.SetActive(false);

            }
        }
    }
}
