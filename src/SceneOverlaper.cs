using UnityEngine;

/// <summary>
/// Full-screen cover of the road and arena scenes. Overlap(true) starts covering the screen;
/// FullOverlap turns true once it is fully covered, which is when the dead hero respawns. A scene
/// without the cover counts as covered at once.
/// </summary>
public class SceneOverlaper : MonoBehaviour
{
    public static bool FullOverlap { private set; get; }

    /// <summary>
    /// The cover: alpha 1 hides the scene.
    /// </summary>
    public CanvasGroup Cover;

    /// <summary>
    /// Seconds the cover takes to close or open.
    /// </summary>
    public float OverlapTime = 1f;

    private static SceneOverlaper Instance;

    private bool Target;

    void Awake()
    {
        Instance = this;
        FullOverlap = false;
        Cover.alpha = 0f;
        Cover.blocksRaycasts = false;
    }

    void Update()
    {
        float step = Time.deltaTime / OverlapTime;
        if (Target)
        {
            Cover.alpha = System.Math.Min(1f, Cover.alpha + step);
        }
        else
        {
            Cover.alpha = System.Math.Max(0f, Cover.alpha - step);
        }
        Cover.blocksRaycasts = Cover.alpha > 0f;
        FullOverlap = Target && Cover.alpha >= 1f;
    }

    public static void Overlap(bool value)
    {
        if (Instance == null)
        {
            FullOverlap = value;
            return;
        }
        Instance.Target = value;
        if (!value)
        {
            FullOverlap = false;
        }
    }
}
