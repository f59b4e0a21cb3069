/*
 * Keeps one persistent fader that animates its child Image between clear and black. FadeIn covers
 * with black, FadeOut uncovers and then deactivates the image. Each starts a coroutine that ends
 * by calling the optional callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FaderController : MonoBehaviour
{
    private Image image;

    private static FaderController instance;

    private Image GetImage()
    {
        if (image == null)
        {
            image = GetComponentInChildren<Image>();
        }
        return image;
    }

    private void Awake()
    {
        // The first instance survives scene loads; any later one destroys its own GameObject.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        if (this != instance)
        {
            Destroy(gameObject);
        }
    }

    public void FadeIn(Action onComplete, float duration = 0.5f)
    {
        GetImage().gameObject.SetActive(true);
        // A new fade cancels one in progress, whose callback then never runs.
        StopAllCoroutines();
        StartCoroutine(FadeCoroutine(Color.clear, Color.black, onComplete, duration));
    }

    public void FadeOut(Action onComplete, float duration = 0.5f)
    {
        GetImage().gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(FadeCoroutine(Color.black, Color.clear, onComplete, duration));
    }

    private IEnumerator FadeCoroutine(Color from, Color to, Action onComplete, float duration)
    {
        GetImage().color = from;
        // Alpha grows by frame time over duration, so with duration 0.5 at 60 fps it takes about
        // 30 frames; the final color is then set exactly.
        for (float alpha = 0; alpha < 1; alpha += Time.deltaTime / duration)
        {
            GetImage().color = Color.Lerp(from, to, alpha);
            yield return null;
        }
        GetImage().color = to;

        // Only a fade that ends fully transparent hides the image, so after FadeIn it stays black
        // and active.
        if (to == Color.clear)
        {
            GetImage().gameObject.SetActive(false);
        }
        if (onComplete != null)
        {
            onComplete();
        }
    }
}
