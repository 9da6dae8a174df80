using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using CallerZALTAREN;

namespace EllaTra.Klasy;

[Service]
public class NotificationService : Service
{
    public const int SERVICE_ID = 1000;
    public const string NOTIFICATION_ID = "CallerApp";
    public const string NOTIFICATION_NAME = "CallerNotification";

    /// <summary>
    /// Channels exist only from API 26; below that the builder's channel id is ignored.
    /// </summary>
    void CreateNotificationChannel()
    {
        if (Build.VERSION.SdkInt < BuildVersionCodes.O)
        {
            return;
        }

        var channel = new NotificationChannel(NOTIFICATION_ID, NOTIFICATION_NAME, NotificationImportance.High)
        {
            Description = "The count from MainActivity."
        };
        var notificationManager = (NotificationManager?)GetSystemService(NotificationService);
        notificationManager?.CreateNotificationChannel(channel);
    }

    /// <summary>
    /// The service goes foreground as soon as it is created, with this fixed notification, which
    /// keeps the process running.
    /// </summary>
    public override void OnCreate()
    {
        base.OnCreate();
        CreateNotificationChannel();

        var pendingIntentMain = new Intent(this, typeof(MainActivity));
        pendingIntentMain.AddFlags(ActivityFlags.ReorderToFront);

        // Immutable is required for PendingIntent on newer Android versions; request code 0 reuses
        // one intent.
        var pendingIntent = PendingIntent.GetActivity(this, 0, pendingIntentMain, PendingIntentFlags.Immutable);

        var notification = new NotificationCompat.Builder(this, NOTIFICATION_ID)
            .SetContentTitle("Caller App")
            .SetContentText("")
            .SetContentIntent(pendingIntent)
            .SetSmallIcon(Resource.Drawable.ZALTARENSmall)
            .Build();

        notification.Visibility = NotificationVisibility.Public;

        StartForeground(SERVICE_ID, notification);
    }
    public override IBinder? OnBind(Intent? intent)
    {
        throw null;
    }
}
