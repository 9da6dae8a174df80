/*
 * Provides the launcher screen, which shows a timestamped log, starts ObslugaWatkow and a
 * notification service, and titles the toolbar with the package version. Lines are appended to the
 * log when ObslugaWatkow raises its static DopiszLog event; the screen subscribes in OnCreate and
 * unsubscribes in OnDestroy. Startup checks the phone permission. If it is granted,
 * StartAppServices starts PhoneCallService and loads the configuration. If not, a chain of consent
 * dialogs leads to a permission request, and OnRequestPermissionsResult checks the status again.
 * Declining consent or the permission closes the activity. The options menu opens
 * ActivityKonfiguracja, which is also opened automatically when no configuration is saved.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.Widget;
using Android.Views;
using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.Snackbar;
using AndroidX.AppCompat.App;
using Xamarin.Essentials;
using EllaTra.Klasy;
using EllaTra.BazaLokalna;
using Android.Widget;
using EllaTra.Enumeratory;


namespace CallerZALTAREN
{
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme.NoActionBar", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : AppCompatActivity
    {
        public AppCompatTextView Log;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Xamarin.Essentials must be initialised with the activity before Permissions is used
            // below.
            Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.activity_main);
            AndroidX.AppCompat.Widget.Toolbar toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            // This is async void, so OnCreate goes on while the permission check runs.
            AskForPermission();
            Log = FindViewById<AppCompatTextView>(Resource.Id.Log);
            // Each log line starts with the hour and minute, e.g. "14:05   -   " followed by the
            // text.
            Log.Text = Log.Text + DateTime.Now.ToString("HH:mm") + "   -   Oczekiwanie na połączenia...";

            ObslugaWatkow.Singleton.Start();
            // DopiszLog is a static event, so the handler is removed in OnDestroy; otherwise the
            // event would keep this activity referenced after it is destroyed.
            ObslugaWatkow.DopiszLog += ObslugaWatkow_DopiszLog;

            string version = string.Empty;
            // If the version cannot be read, the string stays empty and the title has no version
            // suffix.
            try {version =  PackageManager.GetPackageInfo(PackageName, 0).VersionName;}
            catch (Exception){}
            if (string.IsNullOrEmpty(version))
            {
                SupportActionBar.Title = "EllaTra";
            }       
            else
            {
                SupportActionBar.Title = "EllaTra - " + version;
            }     
            // The notification service is started whether or not the phone permission has been
            // granted.
            Intent NotificationBarIntent = new Intent(this, typeof(EllaTra.Klasy.NotificationService));
            StartService(NotificationBarIntent);
        }        

        protected override void OnDestroy()
        {
            ObslugaWatkow.DopiszLog -= ObslugaWatkow_DopiszLog;
            base.OnDestroy();
        }
        

        /// <summary>
        /// The user's answer arrives in OnRequestPermissionsResult, which decides what happens
        /// next.
        /// </summary>
        public async void PermissionASK()
        {            
            await Permissions.RequestAsync<Permissions.Phone>();            
        }

        /// <summary>
        /// The log text is passed as the sender object, not in the EventArgs.
        /// </summary>
        private void ObslugaWatkow_DopiszLog(object sender, EventArgs e)
        {
            if(sender == null)
            {
                return;
            }
            if (Log != null && !string.IsNullOrEmpty((string)sender))
            {                
                // The text is changed through RunOnUiThread, so the update runs on the UI thread
                // whichever thread raised the event.
                RunOnUiThread(() => {
                    Log.Text = Log.Text + "\n" + DateTime.Now.ToString("HH:mm") + "   -   " + (string)sender;
                });                
            }
        }

        private async void AskForPermission()
        {
            var checkPermission = await Permissions.CheckStatusAsync<Permissions.Phone>();
            if(checkPermission == PermissionStatus.Granted)
            {
                StartAppServices();                
            }
            else
            {
                AskForPermissionMessage();
            }
        }

        /// <summary>
        /// None of the three chained dialogs can be dismissed: the user must agree, which requests
        /// the permission, or decline, which ends at a dialog that closes the activity.
        /// </summary>
        private void AskForPermissionMessage()
        {
            AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
            builder.SetCancelable(false);
            builder.SetMessage("ZALTAREN Caller jest narzędziem do połączenia telefonu z systemem zewnętrznym CRM. Aplikacja potrzebuje uprawnienia dostępu do SMS-ów i rejestru połączeń, aby móc sczytywać przychodzące numery telefonu, oraz przekazywać je do systemu zewnętrznego");
            builder.SetPositiveButton("Dalej", (senderAlert, args) => {
                AndroidX.AppCompat.App.AlertDialog.Builder builder2 = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                builder2.SetCancelable(false);
                builder2.SetMessage("Czy wyrażasz zgodę na przetwarzanie danych osobowych, bądź poufnych?");
                builder2.SetPositiveButton("Tak", (senderAlert2, args2) => {
                    RunOnUiThread(() => {
                        PermissionASK();
                    });
                });
                builder2.SetNegativeButton("Nie", (senderAlert2, args2) => {
                    AndroidX.AppCompat.App.AlertDialog.Builder builder3 = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                    builder3.SetCancelable(false);
                    builder3.SetMessage("ZALTAREN Caller nie może działać bez Twojego zezwolenia na przetwarzanie danych osobowych");
                    builder3.SetPositiveButton("Wyjdź", (senderAlert3, args3) => {
                        RunOnUiThread(() => {
                            Finish();
                        });
                    });
                    builder3.Show();
                });
                builder2.Show();
            });
            builder.Show();
        }

        public override bool OnCreateOptionsMenu(Android.Views.IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_main, menu);
            IMenuItem menuItem = menu.FindItem(Resource.Id.akcja_konfiguracja);
            menuItem.SetIcon(Resource.Drawable.icons8_config_64px);
            menuItem.SetVisible(true);            
            return true;
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            if (id == Resource.Id.akcja_konfiguracja)
            {
                StartActivity(typeof(ActivityKonfiguracja));
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override async void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Forwarding the result to Essentials lets the awaited RequestAsync complete; the
            // status is then read again instead of taking it from grantResults.
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            var checkPermission = await Permissions.CheckStatusAsync<Permissions.Phone>();
            if (checkPermission == PermissionStatus.Granted)
            {
                StartAppServices();
            }
            else
            {
                WiadomoscAplikacjaNieMozePracowacBezZezwolen();
            }
        }

        private void WiadomoscAplikacjaNieMozePracowacBezZezwolen()
        {
            AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
            builder.SetCancelable(false);
            builder.SetMessage("Aplikacja ZALTAREN SMS nie może poprawnie działąć bez uprawnień o wysyłanie SMS oraz dostęp do telefonu. Nadaj aplikacji uprawnienia, a nastepnie ją zresetuj");
            builder.SetPositiveButton("OK", (senderAlert, args) => {
                Finish();
            });
            builder.Show();
        }

        private void StartAppServices()
        {
            Intent uruchomSerwisPhone = new Intent(this, typeof(EllaTra.Klasy.PhoneCallService));
            StartService(uruchomSerwisPhone);                        
            Biezace.C = ObslugaBazyLokalnej.Singleton.PobierzConfig();
            // A non-positive ID means no configuration has been saved, so the configuration screen
            // opens over this one.
            if (Biezace.C.ID <= 0)
            {
                StartActivity(typeof(ActivityKonfiguracja));                
            }
        }
    }
}
