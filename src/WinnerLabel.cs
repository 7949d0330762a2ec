using UnityEngine;

/// <summary>
/// Arena win banner. Stays hidden until Show; Awake hides it right after publishing the instance.
/// </summary>
public class WinnerLabel : MonoBehaviour
{
    public static WinnerLabel Instance { set; get; }

    void Awake()
    {
        Instance = this;
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }
}
