/*
 * Lazily provides shared instances of itself, the ResourceLoader, the FaderController and the
 * PopupController. Each getter reuses the cached reference, otherwise searches the loaded scenes.
 * If that also fails, it creates one, either as a new GameObject or from a prefab held by the
 * ResourceLoader.
 */
using UnityEngine;
using Dordevel;
using Dordevel.UI;

public class ServiceLocator : MonoBehaviour
{
    private static ServiceLocator instance;
    public static ServiceLocator Instance
    {
        get { return GetOrCreateInstanceOf(ref instance); }
    }

    private static T GetOrCreateInstanceOf<T>(ref T instance) where T : MonoBehaviour
    {
        // Unity's overloaded null check also treats a destroyed object as null, so a cached
        // reference to a destroyed component triggers a new search.
        if (instance == null)
        {
            instance = FindObjectOfType<T>();
            if (instance == null)
            {
                // The new GameObject is named after the type, for example ServiceLocator.
                instance = new GameObject(typeof(T).ToString()).AddComponent<T>();
            }
            if (instance != null)
            {
                DontDestroyOnLoad(instance);
            }
        }
        return instance;
    }

    private void Awake()
    {
        // Reading Instance may find this very object. A second locator removes only its own
        // component, not its GameObject.
        if (ReferenceEquals(Instance, this) == false)
        {
            Destroy(this);
        }
        else
        {
            DontDestroyOnLoad(this);
        }

    }

    private ResourceLoader resourceLoader;
    public ResourceLoader ResourceLoader
    {
        get { return GetOrCreateInstanceOf(ref resourceLoader); }
    }

    private FaderController faderController;
    public FaderController FaderController
    {
        get
        {
            if (faderController == null)
            {
                faderController = FindObjectOfType<FaderController>();
            }

            if (faderController == null)
            {
                faderController = Instantiate(ResourceLoader.FaderPrefab).GetComponent<FaderController>();
            }

            return faderController;
        }
    }

    private PopupController popupController;
    public PopupController PopupController
    {
        get
        {
            if (popupController == null)
            {
                popupController = FindObjectOfType<PopupController>();
            }

            if (popupController == null)
            {
                popupController = Instantiate(ResourceLoader.PopupPrefab).GetComponent<PopupController>();
            }

            return popupController;
        }
    }
}
