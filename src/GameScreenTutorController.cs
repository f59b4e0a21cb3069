/*
 * Shows and hides five tutorial tip panels. Each starts hidden on Awake, appears by fading its
 * CanvasGroup in over one second, and hides by deactivating its GameObject. Only the node tip is
 * delayed.
 */
using DG.Tweening;
using UnityEngine;

public class GameScreenTutorController : MonoBehaviour
{
    public CanvasGroup NodeTip;
    public CanvasGroup PlayTip;
    public CanvasGroup CameraTip;
    public CanvasGroup DestroyTip;
    public CanvasGroup HintTip;

    private void Awake()
    {
        CancelTip(NodeTip);
        CancelTip(PlayTip);
        CancelTip(CameraTip);
        CancelTip(DestroyTip);
        CancelTip(HintTip);
    }

    public void ShowNodeTip()
    {
        // The string must match ShowNodeTipInt's name. With the two-second tween delay added, the
        // fade starts about four seconds after this call.
        Invoke("ShowNodeTipInt", 2);
    }

    void ShowNodeTipInt()
    {
        ShowTip(NodeTip, 2);
    }

    public void CancelNodeTip()
    {
        CancelTip(NodeTip);
        // Clears every pending Invoke on this component, so a node tip that is still waiting never
        // appears.
        CancelInvoke();
    }
    public void ShowPlayTip()
    {
        ShowTip(PlayTip);
    }
    public void ShowDestroyTip()
    {
        ShowTip(DestroyTip);
    }
    
    public void ShowHintTip()
    {
        ShowTip(HintTip);
    }

    public void CancelPlayTip()
    {
        CancelTip(PlayTip);
    }
    public void ShowCameraTip()
    {
        ShowTip(CameraTip);
    }

    public void CancelCameraTip()
    {
        CancelTip(CameraTip);
    }

    public void CancelDestroyTip()
    {
        CancelTip(DestroyTip);
    }
    public void CancelHintTip()
    {
        CancelTip(HintTip);
    }

    void ShowTip(CanvasGroup canvasGroup, float delay = 0)
    {
        canvasGroup.gameObject.SetActive(true);
        // Resetting alpha makes a repeated show fade in from transparent rather than from its last
        // value.
        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1, 1).SetDelay(delay).Play();
    }

    void CancelTip(CanvasGroup canvasGroup)
    {
        canvasGroup.gameObject.SetActive(false);
    }
}
