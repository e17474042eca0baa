// Stand-in for Simple Android Notifications' NotificationManager (namespace
// Assets.SimpleAndroidNotifications; NotificationParams and NotificationIcon are in src): a plain
// stand-in written for this project from its callers. There is no device: the scheduled
// notifications are kept in a list (id, delay, title, message, ...) and cancelling removes them.
using System.Collections.Generic;

namespace Assets.SimpleAndroidNotifications
{
    public static class NotificationManager
    {
        /// <summary>The notifications scheduled and not cancelled, in order.</summary>
        public static List<NotificationParams> Scheduled { get; } = new List<NotificationParams>();

        /// <summary>Schedules a notification; one with the same id replaces the earlier one, as on the device.</summary>
        public static void SendCustom(NotificationParams notificationParams)
        {
            Scheduled.RemoveAll(n => n.Id == notificationParams.Id);
            Scheduled.Add(notificationParams);
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
        }
    }
}
