// Stand-in for Prime31's EtceteraAndroid (the real device plug-in is not available here): keeps and prints the
// pending local notifications.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public static class EtceteraAndroid
    {
        // Pending notifications by id, each as it was when scheduled.
        public static readonly Dictionary<int, AndroidNotificationConfiguration> PendingNotifications = new Dictionary<int, AndroidNotificationConfiguration>();
        static int lastId;

        public static int scheduleNotification(AndroidNotificationConfiguration config)
        {
            int id = ++lastId;
            PendingNotifications[id] = config.Copy();
            Debug.Log("EtceteraAndroid: notification " + id + " scheduled in " + config.secondsFromNow + " s: " + config.title + " - " + config.subtitle);
            return id;
        }

        public static void cancelNotification(int notificationId)
        {
            PendingNotifications.Remove(notificationId);
            Debug.Log("EtceteraAndroid: notification " + notificationId + " cancelled");
        }

        public static void cancelAllNotifications()
        {
            PendingNotifications.Clear();
            Debug.Log("EtceteraAndroid: all notifications cancelled");
        }
    }
}
