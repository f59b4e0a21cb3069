using UnityEngine;

/// <summary>
/// The first scene's start: shows the loader, which opens the parks list.
/// </summary>
public class GameStartController : MonoBehaviour
{
    void Start()
    {
        Dordevel.UI.ScreenController.Show<LoaderScreen>();
    }
}
