// Stand-in for the Android platform (Mono.Android): only the members this app calls, run by the
// stand-in phone in Phone.cs instead of a device.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.StandIn;
using Android.Telephony;
using Android.Views;

namespace Android
{
    public static class Resource
    {
        public static class Id
        {
            public const int Content = 0x01020002;
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Android.OS
{
    public class Bundle { }

    public interface IBinder { }

    public enum BuildVersionCodes { O = 26, UpsideDownCake = 34 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always reports API 34 in this stub, whereas a device reports its own level, so code
            /// checking for older versions only ever takes the newer branch.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
        }
    }
}

namespace Android.Graphics
{
    public readonly struct Color
    {
        /// <summary>
        /// Gives the all-zero default in this stub, not the dark gray Android defines.
        /// </summary>
        public static Color DarkGray => default;
    }
}

namespace Android.Content.PM
{
    public enum Permission { Granted = 0, Denied = -1 }

    public enum ScreenOrientation { Portrait = 1 }

    public class PackageInfo
    {
        public string? VersionName { get; set; }
    }

    public class PackageManager
    {
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            // The flags are ignored, and an unknown package throws InvalidOperationException here,
            // unlike Android, which throws PackageManager.NameNotFoundException.
            if (packageName != Phone.Manifest("package"))
            {
                throw new InvalidOperationException("NameNotFoundException: " + packageName);
            }
            return new PackageInfo { VersionName = Phone.Manifest("versionName") };
        }
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { ReorderToFront = 0x20000 }

    public class Intent
    {
        public Intent(Context packageContext, Type type) { Component = type; }
        public Type Component { get; }
        public ActivityFlags Flags { get; private set; }
        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public abstract class Context
    {
        public const string NotificationService = "notification";
        public const string TelephonyService = "phone";

        internal readonly Phone Phone = Phone.Current;

        public string PackageName => Phone.Manifest("package");
        public PackageManager PackageManager { get; } = new();

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public void StartActivity(Intent intent) => Phone.StartActivity(intent);
        public void StartService(Intent service) => Phone.StartService(service);

        public object? GetSystemService(string name) => name switch
        {
            NotificationService => new NotificationManager(),
            TelephonyService => new TelephonyManager(Phone),
            _ => null,
        };
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string? Label { get; set; }
        public string? Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute { }

    public class Activity : Context
    {
        internal Dictionary<int, View> Views = new();
        internal List<int> LookedUp = new();
        internal Menu? Menu;
        readonly View content = new() { Id = Resource.Id.Content };

        internal void Create()
        {
            OnCreate(null);
            var menu = new Menu();
            Menu = OnCreateOptionsMenu(menu) ? menu : null;
        }

        internal void Destroy() => OnDestroy();

        protected virtual void OnCreate(Bundle? savedInstanceState) { }
        protected virtual void OnDestroy() { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => false;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
        public virtual void OnBackPressed() => Finish();

        public MenuInflater MenuInflater => new();

        public void SetContentView(int layoutResID) => Views = Phone.Inflate(layoutResID);

        public View? FindViewById(int id) => FindViewById<View>(id);

        /// <summary>
        /// One view for each id the layout declares, the same object every time; null for an id it
        /// does not declare, and a cast error for the wrong type, as on a device.
        /// </summary>
        public T? FindViewById<T>(int id) where T : View
        {
            if (id == Resource.Id.Content)
            {
                return (T)content;
            }
            if (!Views.TryGetValue(id, out var view))
            {
                return null;
            }
            if (!LookedUp.Contains(id))
            {
                LookedUp.Add(id);
            }
            return (T)view;
        }

        public void RunOnUiThread(Action action)
        {
            if (Phone.OnUiThread)
            {
                action();
            }
            else
            {
                Phone.Post(action);
            }
        }

        public void Finish() => Phone.Finish(this);
    }

    public enum StartCommandResult { NotSticky = 2, Sticky = 1 }

    [Flags]
    public enum StartCommandFlags { None = 0 }

    public abstract class Service : Context
    {
        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent? intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public virtual void OnDestroy() { }
        public abstract IBinder? OnBind(Intent? intent);
        public void StartForeground(int id, Notification notification) => Phone.ShowNotification(notification);
    }

    public enum NotificationImportance { High = 4 }

    public enum NotificationVisibility { Public = 1 }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { }
        public string? Description { get; set; }
    }

    public class NotificationManager
    {
        /// <summary>
        /// Nothing is registered in this stub, whereas Android creates the channel with its name,
        /// importance and description.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) { }
    }

    public class Notification
    {
        public string? Title;
        public string? Text;
        public PendingIntent? ContentIntent;
        public NotificationVisibility Visibility { get; set; }
    }

    [Flags]
    public enum PendingIntentFlags { Immutable = 0x4000000 }

    public class PendingIntent
    {
        internal Intent Intent = null!;
        /// <summary>
        /// The request code and flags are ignored in this stub, while Android can match and reuse a
        /// pending intent by them.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new() { Intent = intent };
    }
}

namespace Android.Telephony
{
    public enum CallState { Idle = 0, Ringing = 1, Offhook = 2 }

    [Flags]
    public enum PhoneStateListenerFlags { None = 0, CallState = 32 }

    public class PhoneStateListener
    {
        public virtual void OnCallStateChanged(CallState state, string phoneNumber) { }
    }

    public class TelephonyManager
    {
        readonly Phone phone;
        internal TelephonyManager(Phone phone) { this.phone = phone; }
        public void Listen(PhoneStateListener? listener, PhoneStateListenerFlags events)
        {
            phone.Listeners.Remove(listener!);
            if (events != PhoneStateListenerFlags.None)
            {
                phone.Listeners.Add(listener!);
            }
        }
    }
}

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public class View
    {
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public event EventHandler? Click;
        internal void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
        /// <summary>
        /// The colour is ignored in this stub; a device repaints the view.
        /// </summary>
        public void SetBackgroundColor(Color color) { }
    }

    public interface IMenu
    {
        IMenuItem? FindItem(int id);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetVisible(bool visible);
    }

    internal class Menu : IMenu
    {
        internal readonly List<MenuItem> Items = new();
        public IMenuItem? FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
    }

    internal class MenuItem : IMenuItem
    {
        public int ItemId { get; init; }
        /// <summary>
        /// Neither icon nor visibility is kept, so a hidden item can still be chosen here, unlike
        /// on a device.
        /// </summary>
        public IMenuItem SetIcon(int iconRes) => this;
        public IMenuItem SetVisible(bool visible) => this;
    }

    public class MenuInflater
    {
        public void Inflate(int menuRes, IMenu menu) =>
            ((Menu)menu).Items.AddRange(Phone.MenuItemIds(menuRes).Select(id => new MenuItem { ItemId = id }));
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        public string? Text { get; set; } = string.Empty;
    }

    public class EditText : TextView { }

    public class Button : TextView { }

    public class CompoundButton : Button
    {
        bool isChecked;

        /// <summary>
        /// Raises CheckedChange only when the value changes.
        /// </summary>
        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                {
                    return;
                }
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs>? CheckedChange;

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }
}

namespace Android.Net { }
namespace Android.Bluetooth { }
