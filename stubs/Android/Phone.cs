// Stand-in for the Android device and host: it starts the app's launcher activity, runs activities,
// dialogs and services on one UI thread, and takes the user's actions one a line (see README).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Telephony;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Google.Android.Material.TextField;
using Plugin.Connectivity;
using Xamarin.Essentials;

namespace Android.StandIn
{
    public class Phone
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        public static Phone Current { get; private set; } = null!;

        public readonly List<Activity> Activities = new();
        public readonly List<PhoneStateListener> Listeners = new();
        public bool Granted;
        internal TaskCompletionSource<PermissionStatus>? Prompt;

        readonly TextWriter output;
        readonly BlockingCollection<Action> queue = new();
        readonly Thread ui;
        readonly List<AlertDialog> dialogs = new();
        readonly Dictionary<Type, Service> services = new();
        Notification? notification;
        Exception? crash;
        long posted;

        public Phone(TextWriter output)
        {
            this.output = TextWriter.Synchronized(output);
            Current = this;
            ui = new Thread(Loop) { IsBackground = true, Name = "UI" };
            ui.Start();
        }

        public static void Main()
        {
            var phone = new Phone(Console.Out);
            try
            {
                phone.Do("launch");
                string? line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    if (Console.IsInputRedirected)
                    {
                        phone.Print("> " + line);
                    }
                    phone.Do(line);
                }
            }
            catch (Exception e)
            {
                phone.Print("the app crashed: " + e);
                Environment.ExitCode = 1;
            }
        }

        public Activity? Top => Activities.LastOrDefault();
        internal bool OnUiThread => Thread.CurrentThread == ui;
        internal void Post(Action action)
        {
            Interlocked.Increment(ref posted);
            queue.Add(action);
        }
        internal void Print(string text) => output.WriteLine(text);

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    crash ??= e;
                }
            }
        }

        /// <summary>
        /// Runs one user action on the UI thread and returns once everything it posted has run; an
        /// exception there is the app crashing and is thrown here.
        /// </summary>
        public void Do(string line)
        {
            var words = line.Trim().Split(' ', 3);
            string Arg(int i) => words.Length > i ? words[i] : string.Empty;
            switch (words[0])
            {
                case "":
                    break;
                case "wait" when double.TryParse(Arg(1), System.Globalization.CultureInfo.InvariantCulture, out var seconds):
                    Thread.Sleep(TimeSpan.FromSeconds(seconds));
                    break;
                case "network":
                    CrossConnectivity.Current.IsConnected = Arg(1) == "on";
                    break;
                default:
                    Post(() => Act(words[0], Arg(1), words.Length > 1 ? line.Trim()[(words[0].Length + 1)..] : string.Empty, Arg(2)));
                    break;
            }
            Settle();
        }

        void Settle()
        {
            long seen;
            do
            {
                using var done = new ManualResetEventSlim();
                Post(done.Set);
                seen = Interlocked.Read(ref posted);
                done.Wait();
            }
            while (Interlocked.Read(ref posted) != seen);
            if (crash != null)
            {
                var e = crash;
                crash = null;
                ExceptionDispatchInfo.Throw(e);
            }
        }

        void Act(string verb, string arg, string rest, string text)
        {
            var dialog = dialogs.LastOrDefault();
            var top = Top;
            switch (verb)
            {
                case "launch":
                    if (top == null)
                    {
                        Launch(typeof(Phone).Assembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
                    }
                    break;
                case "press" when dialog != null && dialog.Buttons.Any(b => b.Label == rest):
                    var button = dialog.Buttons.First(b => b.Label == rest);
                    dialogs.Remove(dialog);
                    button.Handler(dialog, new DialogClickEventArgs(button.Which));
                    break;
                case "back" when dialog != null:
                    if (dialog.Cancelable)
                    {
                        dialogs.Remove(dialog);
                    }
                    break;
                case "allow" or "deny" when Prompt != null && top != null:
                    Granted = verb == "allow";
                    // The request code is always 1 here, whereas Android passes back the code the
                    // app requested with, so an app checking for another code ignores this result.
                    top.OnRequestPermissionsResult(1, new[] { "android.permission.READ_PHONE_STATE" }, new[] { Granted ? Permission.Granted : Permission.Denied });
                    break;
                case "call" when Enum.TryParse<CallState>(arg, true, out var state):
                    foreach (var listener in Listeners.ToList())
                    {
                        listener.OnCallStateChanged(state, text);
                    }
                    break;
                case "notification" when notification?.ContentIntent != null:
                    StartActivity(notification.ContentIntent.Intent);
                    break;
                case "screen":
                    Screen();
                    break;
                case "press" or "allow" or "deny" or "notification":
                    Print($"{verb}: nothing to {verb} here");
                    break;
                case "tap" or "type" or "menu" or "back" when dialog != null:
                    Print("a dialog is showing: " + dialog.Message);
                    break;
                case "tap" or "type" or "menu" or "back" when top == null:
                    Print("home screen: no app is showing");
                    break;
                case "back":
                    top!.OnBackPressed();
                    break;
                case "menu":
                    var item = top!.Menu?.FindItem(Id("Id", arg));
                    if (item == null)
                    {
                        Print("no menu item " + arg);
                        break;
                    }
                    top.OnOptionsItemSelected(item);
                    break;
                case "tap" or "type":
                    if (!top!.Views.TryGetValue(Id("Id", arg), out var view))
                    {
                        Print($"no view {arg} on this screen");
                    }
                    else if (verb == "type" && view is EditText edit)
                    {
                        edit.Text = text;
                    }
                    else if (verb == "tap")
                    {
                        if (view is CompoundButton box)
                        {
                            box.Checked = !box.Checked;
                        }
                        view.PerformClick();
                    }
                    else
                    {
                        Print(arg + " is not a text field");
                    }
                    break;
                default:
                    Print("unknown action: " + verb);
                    break;
            }
        }

        void Screen()
        {
            if (Top is not Activity top)
            {
                Print("home screen");
                return;
            }
            Print($"[{top.GetType().Name}] {(top as AppCompatActivity)?.SupportActionBar?.Title}");
            foreach (var id in top.LookedUp)
            {
                var view = top.Views[id];
                var shown = view switch
                {
                    TextInputLayout layout => "hint: " + layout.Hint,
                    CompoundButton box => box.Checked ? "checked" : "not checked",
                    TextView textView => textView.Text,
                    _ => string.Empty,
                };
                Print($"  {ResourceName("Id", id)}: {shown}{(view.Visibility == ViewStates.Visible ? "" : " (" + view.Visibility.ToString().ToLowerInvariant() + ")")}");
            }
        }

        void Launch(Type type)
        {
            var activity = (Activity)Activator.CreateInstance(type)!;
            Activities.Add(activity);
            Print("activity started: " + type.Name);
            // Only OnCreate runs here, while Android goes on to OnStart and OnResume.
            activity.Create();
        }

        /// <summary>
        /// Starts the activity after the current UI work, as the platform does; ReorderToFront
        /// brings a running one back to the top.
        /// </summary>
        internal void StartActivity(Intent intent) => Post(() =>
        {
            var running = Activities.FirstOrDefault(a => a.GetType() == intent.Component);
            if (running != null && intent.Flags.HasFlag(ActivityFlags.ReorderToFront))
            {
                Activities.Remove(running);
                Activities.Add(running);
                Print("activity brought to front: " + running.GetType().Name);
                return;
            }
            Launch(intent.Component);
        });

        internal void Finish(Activity activity)
        {
            if (Activities.Remove(activity))
            {
                dialogs.RemoveAll(d => d.Owner == activity);
                Print("activity finished: " + activity.GetType().Name);
                // Only OnDestroy runs here; Android first calls OnPause and OnStop.
                activity.Destroy();
            }
        }

        /// <summary>
        /// One object per service class: OnCreate the first time, OnStartCommand every time.
        /// </summary>
        internal void StartService(Intent intent) => Post(() =>
        {
            if (!services.TryGetValue(intent.Component, out var service))
            {
                service = (Service)Activator.CreateInstance(intent.Component)!;
                services[intent.Component] = service;
                Print("service created: " + intent.Component.Name);
                service.OnCreate();
            }
            // The start id is the number of distinct services, so repeated starts of one service
            // share an id, unlike Android, which gives each start request a new, larger id.
            service.OnStartCommand(intent, StartCommandFlags.None, services.Count);
        });

        internal void ShowDialog(AlertDialog dialog)
        {
            dialogs.Add(dialog);
            Print($"dialog: {dialog.Message} {string.Join(" ", dialog.Buttons.Select(b => "[" + b.Label + "]"))}");
        }

        internal void ShowNotification(Notification shown)
        {
            notification = shown;
            Print($"notification: {shown.Title} {shown.Text}");
        }

        static readonly Lazy<XElement> manifest = new(() => XElement.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml")));

        internal static string Manifest(string attribute) =>
            (string?)manifest.Value.Attribute(attribute) ?? (string)manifest.Value.Attribute(android + attribute)!;

        static Type ResourceClass(string kind) =>
            typeof(Phone).Assembly.GetTypes().First(t => t.Name == "Resource" && t.Namespace != "Android").GetNestedType(kind)!;

        static int Id(string kind, string name) => (int?)ResourceClass(kind).GetField(name)?.GetValue(null) ?? 0;

        static string ResourceName(string kind, int id) =>
            ResourceClass(kind).GetFields().FirstOrDefault(f => (int)f.GetValue(null)! == id)?.Name
            ?? throw new InvalidOperationException($"Resources$NotFoundException: Resource ID #0x{id:x}");

        /// <summary>
        /// The elements of a layout or menu file that declare an id, with that id.
        /// </summary>
        static IEnumerable<(XElement Element, int Id)> Declared(string kind, int resId)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", kind.ToLowerInvariant(), ResourceName(kind, resId) + ".xml");
            return XElement.Load(file).DescendantsAndSelf()
                .Where(e => e.Attribute(android + "id") != null)
                .Select(e => (e, Id("Id", ((string)e.Attribute(android + "id")!).Split('/').Last())));
        }

        internal static IEnumerable<int> MenuItemIds(int menuRes) => Declared("Menu", menuRes).Select(d => d.Id);

        /// <summary>
        /// One view for each id in the layout, of the stand-in class named by its tag.
        /// </summary>
        internal Dictionary<int, View> Inflate(int layoutResID) => Declared("Layout", layoutResID).ToDictionary(d => d.Id, d =>
        {
            var type = typeof(Phone).Assembly.GetTypes().FirstOrDefault(t => t.Name == d.Element.Name.LocalName.Split('.').Last() && typeof(View).IsAssignableFrom(t)) ?? typeof(View);
            var view = (View)Activator.CreateInstance(type)!;
            view.Id = d.Id;
            return view;
        });

        class UiContext : SynchronizationContext
        {
            readonly Phone phone;
            public UiContext(Phone phone) { this.phone = phone; }
            public override void Post(SendOrPostCallback d, object? state) => phone.Post(() => d(state));
        }
    }
}
