/*
 * Shows a text message with an animated background and optional stars, then hides it unless told
 * not to. Show stops running coroutines first, so a new message cancels any earlier animation.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MessageController : MonoBehaviour
{
    public Text Label;
    public Image Bg;
    public StarsController Stars;

    public void Show(string message, bool fast = false, int starsCount = 0, bool hide = true)
    {
        this.gameObject.SetActive(true);

        this.StopAllCoroutines();

        this.Label.text = message;
        this.Stars.Hide();
        this.StartCoroutine(FadeIn(fast, starsCount, hide));
    }

    private IEnumerator FadeIn(bool fast, int starsCount = 0, bool hide = true)
    {
        var shortDelay = new WaitForSeconds(0.02f);
        var whiteClear = new Color(1, 1, 1, 0);
        this.Label.color = Color.clear;
        this.Bg.fillAmount = 0;

        if (!fast)
        {
            // Fills the background in 0.04 steps every 0.02 s, then sets it to 1 because the float
            // sum may stop just under 1.
            for (float f = 0; f <= 1f; f += 0.04f)
            {
                yield return shortDelay;
                this.Bg.fillAmount = f;
            }
            this.Bg.fillAmount = 1;
            this.Label.text += "\n ";
            this.Stars.ShowStars(starsCount);
        }
        this.Label.color = Color.white;

        // Fast mode skips the fill and stars, holds the text for one second, then fades it out in
        // 0.02 alpha steps.
        if (fast)
        {
            yield return new WaitForSeconds(1f);
            for (float alpha = 1; alpha >= 0f; alpha -= 0.02f)
            {
                yield return shortDelay;
                this.Label.color = Color.Lerp(whiteClear, Color.white, alpha);
            }
        }
        else
        {
            // Slow mode keeps the message up for four seconds.
            yield return new WaitForSeconds(4);
        }

        if (hide)
        {
            this.Hide();
        }
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }
}
