using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Full-screen fader kept across scene loads. StartFaderOut reveals the current scene;
/// StartFaderIn covers the screen and then loads the scene with the given build index.
/// </summary>
public class FaderMain : MonoBehaviour
{
    public static FaderMain Instance { get; set; }

    /// <summary>
    /// The cover: alpha 1 hides the scene, alpha 0 shows it.
    /// </summary>
    public CanvasGroup Fader;

    /// <summary>
    /// Seconds one fade takes.
    /// </summary>
    public float FadeTime = 0.5f;

    /// <summary>
    /// True from StartFaderIn until its scene load is asked for (or StartFaderOut cancels it): the
    /// scene on screen is being left, so its clocks (TimelapseUpdater) stand still.
    /// </summary>
    public bool Leaving { private set; get; }

    /// <summary>
    /// The first instance stays; a copy from a later scene destroys itself.
    /// </summary>
    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        Fader.alpha = 1f;
    }

    /// <summary>
    /// Fades the cover away, showing the scene.
    /// </summary>
    public void StartFaderOut()
    {
        StopAllCoroutines();
        Leaving = false;
        StartCoroutine(FadeOut());
    }

    /// <summary>
    /// Waits delay seconds, fades the cover in, then loads the scene buildIndex. A later call
    /// replaces one still running.
    /// </summary>
    public void StartFaderIn(int buildIndex, float delay = 1f)
    {
        StopAllCoroutines();
        Leaving = true;
        StartCoroutine(FadeIn(buildIndex, delay));
    }

    IEnumerator FadeOut()
    {
        while (Fader.alpha > 0f)
        {
            Fader.alpha = System.Math.Max(0f, Fader.alpha - Time.deltaTime / FadeTime);
            yield return null;
        }
    }

    IEnumerator FadeIn(int buildIndex, float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        while (Fader.alpha < 1f)
        {
            Fader.alpha = System.Math.Min(1f, Fader.alpha + Time.deltaTime / FadeTime);
            yield return null;
        }
        SceneManager.LoadScene(buildIndex);
        Leaving = false;
    }
}
