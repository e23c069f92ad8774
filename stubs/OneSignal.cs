// Stand-in for the OneSignal push notification SDK: init keeps the handler of opened notifications,
// and OpenNotification is the device opening one. MiniJSON's Serialize runs on System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

public class OneSignal
{
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    static NotificationOpened opened;

    public static UnityBuilder StartInit(string appID)
    {
        return new UnityBuilder();
    }

    /// <summary>The device opens a notification: it reaches the handler given at init, if any.</summary>
    public static void OpenNotification(string body, Dictionary<string, object> additionalData, string actionID)
    {
        if (opened != null)
        {
            opened(new OSNotificationOpenedResult
            {
                notification = new OSNotification { payload = new OSNotificationPayload { body = body, additionalData = additionalData } },
                action = new OSNotificationAction { actionID = actionID }
            });
        }
    }

    public class UnityBuilder
    {
        NotificationOpened handler;

        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
        {
            handler = inNotificationOpenedDelegate;
            return this;
        }

        public void EndInit()
        {
            opened = handler;
        }
    }
}

public class OSNotificationOpenedResult
{
    public OSNotificationAction action;
    public OSNotification notification;
}

public class OSNotification
{
    public OSNotificationPayload payload;
}

public class OSNotificationPayload
{
    public string body;
    public Dictionary<string, object> additionalData;
}

public class OSNotificationAction
{
    public string actionID;
}

namespace OneSignalPush.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj)
        {
            return JsonSerializer.Serialize(obj);
        }
    }
}
