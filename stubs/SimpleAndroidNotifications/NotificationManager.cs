// Stand-in for the Simple Android Notifications asset (Assets.SimpleAndroidNotifications): prints each call.
using System;
using Assets.SimpleAndroidNotifications.Data;

namespace Assets.SimpleAndroidNotifications.Enums
{
    public enum NotificationIcon
    {
        Clock,
        Crown,
        Message
    }
}

namespace Assets.SimpleAndroidNotifications.Data
{
    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public string Ticker;
        public bool Multiline;
        public Enums.NotificationIcon SmallIcon;
        public string LargeIcon;
    }
}

namespace Assets.SimpleAndroidNotifications
{
    public static class NotificationManager
    {
        public static int SendCustom(NotificationParams notificationParams)
        {
            // Only prints the call; the real asset schedules an Android notification to show after
            // Delay.
            Console.WriteLine(("[Notifications] SendCustom " + notificationParams.Id + " in " + notificationParams.Delay + ": "
                + notificationParams.Title + " / " + notificationParams.Message).Replace('\n', ' '));
            return notificationParams.Id;
        }

        public static void CancelAll()
        {
            Console.WriteLine("[Notifications] CancelAll");
        }

        public static void CancelAllDisplayed()
        {
            Console.WriteLine("[Notifications] CancelAllDisplayed");
        }
    }
}
