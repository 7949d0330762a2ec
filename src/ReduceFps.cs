/*
 * Disables a camera and renders it on a repeating timer instead of every frame; an FPS of 5 gives
 * one render every 0.2 seconds.
 */
using UnityEngine;

public class ReduceFps : MonoBehaviour
{
    public Camera renderCam;
    public float FPS = 5;

    private void Start()
    {
        renderCam.enabled = false;
        InvokeRepeating("Render", 0, 1 / FPS);
    }

    private void OnDestroy()
    {
    }

    private void Render()
    {
        renderCam.Render();
    }
}
