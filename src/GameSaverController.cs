/*
 * Keeps a single object alive across scene loads that initializes PlayerData, feeds it real
 * elapsed time each frame for income, and saves it whenever the app loses focus or quits.
 */
using UnityEngine;
using Dordevel;

public class GameSaverController : MonoBehaviour {

    private static GameSaverController instance;

    private void Awake() {
        if (instance != null
            && !ReferenceEquals(instance, this)) {

            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
        
        PlayerData.Init();
    }

    void Update() {
        // Unscaled time keeps income growing even when the game's time scale is slowed or zero.
        PlayerData.UpdateIncome(Time.unscaledDeltaTime);
    }

    void OnApplicationFocus(bool focus) {
        if (focus) {
            return;
        }
        PlayerData.Save();
    }

    void OnApplicationQuit() {
        OnApplicationFocus(false);
    }

}
