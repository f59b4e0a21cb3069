/*
 * Follows a target each frame by copying its position exactly and easing 20% of the remaining
 * rotation toward it.
 */
using UnityEngine;

public class TrolleyCameraController : MonoBehaviour
{
    private Transform target;
    void LateUpdate()
    {
        if (target == null)
            return;

        transform.rotation = Quaternion.Lerp(transform.rotation, target.rotation, 0.2f);
        transform.position = target.position;
    }
    
    public void SetTargetTransform(Transform transform)
    {
        target = transform;
        // Snaps the camera to the target at once instead of waiting for the next LateUpdate.
        this.transform.position = target.position;
    }
    
    public void SetCameraEnabled(bool enabled)
    {
        gameObject.SetActive(enabled);
    }
    
    /// <summary>
    /// Reports this object's own active flag and ignores its parents.
    /// </summary>
    public bool IsCameraEnabled()
    {
        return gameObject.activeSelf;
    }
}
