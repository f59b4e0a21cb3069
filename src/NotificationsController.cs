/*
 * Schedules a local notification when the app is paused, telling the player when their coins
 * should cover the next park. All notifications are cancelled when the app regains focus or
 * resumes.
 */
using UnityEngine;
using Dordevel;

public class NotificationsController : MonoBehaviour
{
    [SerializeField] Texture2D notificationIcon;
    private void OnApplicationFocus(bool hasFocus)
    {

        if (hasFocus)
        {
            CancelAll();
        }
    }
    
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            CancelAll();
        }
        else
        {
            Schedule();
        }
    }
    
    void CancelAll()
    {
        LocalNotification.CancelAllNotifications();
    }

    void Schedule()
    {
        long time = GetTimeToEnoughMoney();
        if (time > 0)
        {
            LocalNotification.SendNotification((int) NotificationId.HaveCoinsToUnlockPark2, time,
                Localizator.localized("notification_park_money_title"),
                Localizator.localized("notification_park_money_text"),
                LocalNotification.AndroidSmallIcon.Info, notificationIcon, true, false);
        }
    }

    /// <summary>
    /// Sums the coin rate of every park. It then takes the first park that has a positive price, is
    /// not yet bought and has its OpenAfterLevel completed when one is set. It returns the seconds
    /// until the coins reach that price. For example, price 1000, 400 coins and 2 coins per second
    /// give 300.
    /// </summary>
    long GetTimeToEnoughMoney()
    {
        ParkInfo[] parks = ServiceLocator.Instance.ResourceLoader.GetParksCollection();

        float coinsPerSec = 0;
        for (int i = 0; i < parks.Length; i++)
        {
            coinsPerSec += parks[i].GetCoinsPerSeconds();
        }

        for (int i = 0; i < parks.Length; i++)
        {
            if (parks[i].Price <= 0 || parks[i].GetSaveInfo().IsBuyed)
                continue;
            if (parks[i].OpenAfterLevel != null && !parks[i].OpenAfterLevel.GetSaveInfo().IsCompleted)
                continue;
            long coinDiff = parks[i].Price - PlayerData.Coins;
            if (coinDiff > 0)
            {
                return Mathf.RoundToInt(coinDiff / coinsPerSec);
            }
            // Only the first eligible park counts. If it is already affordable, the result is 0
            // and no notification is sent.
            break;
        }
        return 0;
    }

    enum NotificationId
    {
        HaveCoinsToUnlockPark2
    }
}
