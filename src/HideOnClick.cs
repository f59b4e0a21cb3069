/*
 * Deactivates its own game object when the pointer clicks on it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HideOnClick : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        gameObject.SetActive(false);
    }
}
