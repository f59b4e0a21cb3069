using UnityEngine;

/// <summary>
/// The camera holder: its child camera looks at the holder from behind and above. The holder is
/// centred on the track, turned, raised and panned, or follows a target.
/// </summary>
public class CameraController : MonoBehaviour
{
    public float MinDistance = 10;
    public float PanSpeed = 0.05f;

    private Camera camera;
    private GameScreenController gameScreen;
    private Transform target;
    private bool isMoved;

    public void Init(GameScreenController gameScreen)
    {
        this.gameScreen = gameScreen;
        isMoved = false;
    }

    public Camera GetCamera()
    {
        if (camera == null)
        {
            camera = GetComponentInChildren<Camera>();
        }
        return camera;
    }

    public void CenterCameraTo(Transform[] transforms)
    {
        target = null;
        var center = Vector3.zero;
        foreach (var t in transforms)
        {
            center += t.position;
        }
        center /= transforms.Length;

        var spread = 0f;
        foreach (var t in transforms)
        {
            spread = Mathf.Max(spread, (t.position - center).magnitude);
        }
        transform.position = center;

        // The camera keeps its direction from the holder; only its distance follows the spread.
        var cameraTransform = GetCamera().transform;
        cameraTransform.localPosition = cameraTransform.localPosition.normalized * Mathf.Max(MinDistance, spread * 2);
        cameraTransform.LookAt(transform);
    }

    public void AttachCameraTo(Transform target)
    {
        this.target = target;
    }

    void LateUpdate()
    {
        if (target != null)
        {
            transform.position = target.position;
        }
    }

    /// <summary>
    /// Pans in the holder's horizontal plane: x to its right, y to its forward.
    /// </summary>
    public void DetachAndMove(Vector2 delta)
    {
        target = null;
        transform.Translate(new Vector3(delta.x, 0, delta.y) * PanSpeed);
        OnMoved();
    }

    public void Rotate(Quaternion rotation)
    {
        transform.rotation = rotation * transform.rotation;
        OnMoved();
    }

    public void OffsetY(float dy)
    {
        transform.position += new Vector3(0, dy, 0);
        OnMoved();
    }

    private void OnMoved()
    {
        if (!isMoved)
        {
            isMoved = true;
            gameScreen.OnCameraMoved();
        }
    }
}
