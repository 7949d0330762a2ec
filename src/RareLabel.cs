using UnityEngine;

/// <summary>
/// Rare enemy banner. Hidden until Show, then hides itself after ShowTime seconds, so the next
/// rare enemy shows it again.
/// </summary>
public class RareLabel : MonoBehaviour
{
    public static RareLabel Instance { set; get; }

    const float ShowTime = 3f;

    private float Timer;

    void Awake()
    {
        Instance = this;
        gameObject.SetActive(false);
    }

    void Update()
    {
        Timer -= Time.deltaTime;
        if (Timer <= 0f)
        {
            gameObject.SetActive(false);
        }
    }

    public void Show()
    {
        Timer = ShowTime;
        gameObject.SetActive(true);
    }
}
