/*
 * Counts a duration in seconds down every frame and shows it through a localized format string as
 * hours, minutes and seconds. When it reaches zero, it calls the optional callback once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;

public class DoublerTimer : MonoBehaviour
{
    private float timeRemaining;
    public Text Label;

    private Action onComplete;

    public void Init(long time, Action onComplete = null)
    {
        timeRemaining = time;
        this.onComplete = onComplete;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (timeRemaining > 0)
        {
            timeRemaining = Mathf.Max(0, timeRemaining - Time.deltaTime);
            // Example: 3725 s remaining passes 1, 2 and 5.
            Label.text = string.Format(Localizator.localized("increased"), 
                Mathf.FloorToInt(timeRemaining/60/60),
                Mathf.FloorToInt(timeRemaining%3600/60),
                Mathf.FloorToInt(timeRemaining%60)
                );
            // Once zero is reached, the outer check fails on later frames, so the callback does
            // not run again.
            if (timeRemaining <= 0)
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            }
        }
    }
}
