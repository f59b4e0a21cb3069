/*
 * Shows the player's coin count: Start sets it at once, then follows coin change events until
 * OnDestroy unsubscribes the handler.
 */
using Dordevel;
using UnityEngine;
using UnityEngine.UI;


public class CoinsController : MonoBehaviour
{
    public TextCounterView Value;
    private int cachedCoins = -1;

    private void Start()
    {
        Value.ForceSetValue(PlayerData.Coins);
        PlayerData.OnCoinsChanged += UpdateText;
    }
    
    void UpdateText(long coins)
    {
        Value.SetValue(coins);
    }

    void OnDestroy()
    {
        PlayerData.OnCoinsChanged -= UpdateText;
    }
}
