using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Telephony;
using AndroidX.Core.App;
using EllaTra.BazaLokalna;


namespace EllaTra.Klasy;

[Service]
public class PhoneCallService : Service
{
    PhoneCallDetector? CallDetector;
    public override void OnCreate()
    {
        base.OnCreate();
    }
    public override IBinder? OnBind(Intent? intent)
    {
        return null;
    }
    /// <summary>
    /// The first start command registers the detector with the TelephonyManager, and later ones
    /// keep it; Sticky asks Android to restart the service after it is killed.
    /// </summary>
    public override StartCommandResult OnStartCommand(Intent? intent, StartCommandFlags flags, int startId)
    {
        base.OnStartCommand(intent, flags, startId);
        if (CallDetector == null)
        {
            CallDetector = new PhoneCallDetector();
            var telephonyManager = (TelephonyManager?)GetSystemService(TelephonyService);
            telephonyManager?.Listen(CallDetector, PhoneStateListenerFlags.CallState);
        }

        return StartCommandResult.Sticky;
    }
    public override void OnDestroy()
    {
        ((TelephonyManager?)GetSystemService(TelephonyService))?.Listen(CallDetector, PhoneStateListenerFlags.None);
        base.OnDestroy();
    }
}
