// Replacement for the device local-notification plugin: keeps and prints what is scheduled.
using System.Collections.Generic;
using UnityEngine;

public class LocalNotification
{
    public enum AndroidSmallIcon { Info }

    public class Notification
    {
        public long Delay;
        public string Title;
    }

    public static readonly List<Notification> Scheduled = new List<Notification>();

    public static void SendNotification(int id, long delaySeconds, string title, string message,
        AndroidSmallIcon smallIcon, Texture2D bigIcon, bool sound, bool vibrate)
    {
        // Only the delay and title are kept; the icons, sound and vibrate flags are ignored and
        // nothing is posted, whereas the plugin shows a notification on the device.
        Scheduled.Add(new Notification { Delay = delaySeconds, Title = title });
        Debug.Log(string.Format("LocalNotification: scheduled {0} in {1} s: {2} - {3}", id, delaySeconds, title, message));
    }

    public static void CancelAllNotifications()
    {
        Scheduled.Clear();
        Debug.Log("LocalNotification: cancelled all");
    }
}
