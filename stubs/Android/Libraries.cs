// Stand-in for Xamarin.Essentials (Platform, Permissions) and Plugin.Connectivity: only the members
// this app calls, answered by the stand-in phone in Phone.cs.
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.StandIn;

namespace Xamarin.Essentials
{
    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public static class Platform
    {
        public static void Init(Activity activity, Bundle? bundle) { }

        /// <summary>
        /// Completes the pending RequestAsync with the user's answer.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            var phone = Phone.Current;
            phone.Prompt?.TrySetResult(phone.Granted ? PermissionStatus.Granted : PermissionStatus.Denied);
            phone.Prompt = null;
        }
    }

    public static class Permissions
    {
        public class Phone { }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() =>
            Task.FromResult(Android.StandIn.Phone.Current.Granted ? PermissionStatus.Granted : PermissionStatus.Denied);

        /// <summary>
        /// Shows the system prompt; the task completes when the app passes the answer on to
        /// Platform.OnRequestPermissionsResult.
        /// </summary>
        public static Task<PermissionStatus> RequestAsync<TPermission>()
        {
            var phone = Android.StandIn.Phone.Current;
            if (phone.Granted)
            {
                return Task.FromResult(PermissionStatus.Granted);
            }
            phone.Prompt = new TaskCompletionSource<PermissionStatus>();
            phone.Print("system prompt: Allow the app to make and manage phone calls? (allow / deny)");
            return phone.Prompt.Task;
        }
    }
}

namespace Plugin.Connectivity
{
    public class Connectivity
    {
        public bool IsConnected { get; set; } = true;
    }

    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new();
    }
}
