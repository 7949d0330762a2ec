using UnityEngine;

/// <summary>
/// Fatigue banner. Stays hidden until Show; Showed tells the lose banner to stay away.
/// </summary>
public class TiredLabel : MonoBehaviour
{
    public static TiredLabel Instance { set; get; }

    public bool Showed;

    void Awake()
    {
        Instance = this;
        gameObject.SetActive(false);
    }

    public void Show()
    {
        Showed = true;
        // The tired banner takes precedence over a lose banner already on screen.
        if (LoseLabel.Instance != null)
        {
            LoseLabel.Instance.gameObject.SetActive(false);
        }
        gameObject.SetActive(true);
    }
}
