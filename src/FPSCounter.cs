using UnityEngine;

/// <summary>
/// Measures the frame rate every frame for CorroutineHelper, which turns seconds into frame
/// counts with it. Kept across scene loads.
/// </summary>
public class FPSCounter : MonoBehaviour
{
    /// <summary>
    /// Frames per second of the last frame; 0 until the first frame is measured.
    /// </summary>
    public static int currentFps;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        if (Time.unscaledDeltaTime > 0f)
        {
            currentFps = Mathf.RoundToInt(1f / Time.unscaledDeltaTime);
        }
    }
}
