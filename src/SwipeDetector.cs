/*
 * Turns drags and clicks on this object into camera moves and forwarded clicks on the objects
 * under the pointer.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SwipeDetector : MonoBehaviour, IDragHandler, IPointerClickHandler
{
    public CameraController mainCamera;

    public void Init(CameraController mainCamera)
    {
        this.mainCamera = mainCamera;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (mainCamera == null)
        {
            return;
        }

        // With two or more touches the drag pans. Otherwise the larger axis wins: a delta of (30,
        // 10) rotates 10 degrees around Y, and a delta of (4, 40) gives OffsetY(2).
        if (Input.touchCount > 1)
        {
            mainCamera.DetachAndMove(-eventData.delta);
        }
        else if (Mathf.Abs(eventData.delta.x) > Mathf.Abs(eventData.delta.y))
        {
            mainCamera.Rotate(Quaternion.Euler(0, eventData.delta.x/3, 0));
        }
        else
        {
            mainCamera.OffsetY(eventData.delta.y / 20);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (mainCamera == null || mainCamera.GetCamera() == null)
        {
            return;
        }

        var ray = mainCamera.GetCamera().ScreenPointToRay(eventData.position);
        var hits = Physics.RaycastAll(ray);

        foreach (var hit in hits)
        {
            // Every hit except this object's own transform receives the message, and objects
            // without a handler are skipped without error.
            if (!ReferenceEquals(transform, hit.transform))
            {
                hit.transform.gameObject.SendMessage("OnPointerClick", eventData, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
