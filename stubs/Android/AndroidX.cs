// Stand-in for the AndroidX (AppCompat, Core) and Material Components bindings: only the members
// this app calls, shown by the stand-in phone in Phone.cs.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace AndroidX.AppCompat.App
{
    public class ActionBar
    {
        public string? Title { get; set; }
    }

    public class AppCompatActivity : Activity
    {
        public ActionBar? SupportActionBar { get; private set; } = new();

        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar? toolbar) => SupportActionBar = new();
    }

    public class AlertDialog
    {
        internal Activity Owner = null!;
        internal string? Message;
        internal bool Cancelable = true;
        internal readonly List<(string Label, int Which, EventHandler<DialogClickEventArgs> Handler)> Buttons = new();

        public class Builder
        {
            readonly AlertDialog dialog = new();

            /// <summary>
            /// Any context other than an Activity throws here, unlike AppCompat, which builds a
            /// dialog from any Context.
            /// </summary>
            public Builder(Context context) { dialog.Owner = (Activity)context; }

            public Builder SetCancelable(bool cancelable)
            {
                dialog.Cancelable = cancelable;
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.Message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons.Add((text, -1, handler));
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons.Add((text, -2, handler));
                return this;
            }

            public AlertDialog Show()
            {
                dialog.Owner.Phone.ShowDialog(dialog);
                return dialog;
            }
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : View { }

    public class AppCompatTextView : TextView { }

    public class AppCompatButton : Button { }

    public class AppCompatCheckBox : CompoundButton { }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public class Builder
        {
            readonly Notification notification = new();

            public Builder(Context context, string channelId) { }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Builder SetSmallIcon(int icon) => this;

            public Notification Build() => notification;
        }
    }
}

namespace Google.Android.Material.Snackbar
{
    public class Snackbar
    {
        public const int LengthLong = 0;

        string text = string.Empty;

        public View View { get; } = new();

        /// <summary>
        /// The view and duration are ignored and Show only prints the text, unlike Material, which
        /// shows a bar over the given view for that long.
        /// </summary>
        public static Snackbar Make(View view, string text, int duration) => new() { text = text };

        public void Show() => global::Android.StandIn.Phone.Current.Print("snackbar: " + text);
    }
}

namespace Google.Android.Material.TextField
{
    public class TextInputLayout : View
    {
        public string? Hint { get; set; }
    }

    public class TextInputEditText : EditText { }
}

namespace AndroidX.Core.Content { }
namespace Google.Android.Material.Button { }
namespace Google.Android.Material.FloatingActionButton { }
