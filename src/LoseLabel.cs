/*
 * A singleton lose label that starts hidden and is shown on request, unless the tired label is
 * already showing.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoseLabel : MonoBehaviour
{
    public static LoseLabel Instance { set; get; }
    void Awake()
    {
        Instance = this;
        gameObject.SetActive(false);
    }

    public void Show()
    {
        if (TiredLabel.Instance.Showed)
        {
            return;
        }
        gameObject.SetActive(true);
    }
}
