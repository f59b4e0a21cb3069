/*
 * Holds prefab references set on the component and hands out the parks list and the main camera
 * prefab, with fallbacks when they are unset.
 */
using UnityEngine;
using Dordevel;
using Dordevel.UI;

public class ResourceLoader : MonoBehaviour
{
    [SerializeField]
    public CameraController mainCameraPrefab;

    [SerializeField]
    private ParkInfo[] parksCollection;

    public GameObject TrolleyPrefab;
    public GameObject StarPrefab;
    public GameObject FaderPrefab;
    public GameObject PopupPrefab;
    public RollercoasterNode[] HintPrefabs;

    public ParkInfo[] GetParksCollection()
    {
        if (parksCollection == null)
        {
            // Callers get an empty array rather than null.
            parksCollection = new ParkInfo[]{};
        }
        return parksCollection;
    }

    public CameraController GetMainCameraPrefab()
    {
        if (mainCameraPrefab == null)
        {
            // Loaded from Resources on the first call and kept, so later calls skip the load.
            mainCameraPrefab = Resources.Load<GameObject>("CameraHolder").GetComponent<CameraController>();
        }

        return mainCameraPrefab;
    }
}
