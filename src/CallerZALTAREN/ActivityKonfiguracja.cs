/*
 * Provides the screen for editing the send configuration: a server name, a port, and a mode chosen
 * with two checkboxes for REST and SOCKET that act as an either-or pair. OnCreate fills the form
 * from EllaTra.Klasy.Biezace.C when its ID is positive, then attaches the checkbox handlers, which
 * keep the port field hidden in REST mode and shown in SOCKET mode. The Test and Save buttons both
 * run Zabezpieczenia first, then check that the required fields are filled in. Test shows the text
 * returned by the connection check for the chosen mode, and Save writes the form into Biezace.C,
 * stores it in the local database, reloads it and closes the screen.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.Button;
using Google.Android.Material.Snackbar;
using Google.Android.Material.TextField;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using System;
using System.Linq;
using AndroidX.AppCompat;
using Plugin.Connectivity;
using Android.Graphics;
using Android.Net;
using Android.Content;
using AppCompatCheckBox = AndroidX.AppCompat.Widget.AppCompatCheckBox;
using Android.Bluetooth;
using System.Net.Sockets;

namespace CallerZALTAREN
{    
    [Activity(Label = "ActivityKonfiguracja", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ActivityKonfiguracja : AppCompatActivity
    {
        private string MojeIP = string.Empty;
        AppCompatCheckBox Checkbox1;
        AppCompatCheckBox Checkbox2;
        TextInputLayout NazwaSerweraLayout;
        TextInputLayout PortLayout;
        TextInputEditText NazwaSerweraTekst;
        TextInputEditText PortText;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_konfiguracja);
            SupportActionBar.Title = "Konfiguracja";
            NazwaSerweraLayout = FindViewById<TextInputLayout>(Resource.Id.NazwaSerweraLayout);
            NazwaSerweraLayout.Hint = "Nazwa Serwera";
            NazwaSerweraTekst = FindViewById<TextInputEditText>(Resource.Id.NazwaSerweraText);
            PortLayout = FindViewById<TextInputLayout>(Resource.Id.PortLayout);
            PortLayout.Hint = "Port";
            PortText = FindViewById<TextInputEditText>(Resource.Id.PortText);
            Checkbox1 = FindViewById<AppCompatCheckBox>(Resource.Id.Checkbox1);
            AppCompatTextView textView = FindViewById<AppCompatTextView>(Resource.Id.Checkbox1Tekst);
            textView.Text = "REST";
            Checkbox2 = FindViewById<AppCompatCheckBox>(Resource.Id.Checkbox2);
            AppCompatTextView textView2 = FindViewById<AppCompatTextView>(Resource.Id.Checkbox2Tekst);
            textView2.Text = "SOCKET";
            // A positive ID counts as a saved configuration; otherwise the fields stay blank and
            // SOCKET is preselected, so the port field stays visible.
            if (EllaTra.Klasy.Biezace.C.ID > 0)
            {
                NazwaSerweraTekst.Text = EllaTra.Klasy.Biezace.C.NazwaSerwera;
                switch (EllaTra.Klasy.Biezace.C.TrybWysylki)
                {
                    // REST mode has no port, so the field is cleared and hidden rather than left
                    // with a stale value.
                    case EllaTra.Enumeratory.EnumTrybWysylki.REST:
                        Checkbox1.Checked = true;
                        PortText.Text = string.Empty;
                        PortLayout.Visibility = ViewStates.Gone;
                        break;
                    case EllaTra.Enumeratory.EnumTrybWysylki.SOCKET:
                        Checkbox2.Checked = true;
                        // A stored port is shown only in SOCKET mode.
                        PortText.Text = EllaTra.Klasy.Biezace.C.Port;
                        break;
                }
            }
            else
            {
                Checkbox1.Checked = false;
                Checkbox2.Checked = true;
            }
            // The handlers are attached only after the initial state is set, so the Checked
            // assignments above do not run them.
            Checkbox1.CheckedChange += Checkbox1_CheckedChange;
            Checkbox2.CheckedChange += Checkbox2_CheckedChange;

            AppCompatButton przycisk = FindViewById<AppCompatButton>(Resource.Id.PrzyciskZapisz);
            przycisk.Text = "Zapisz Konfigurację";
            przycisk.Click += PrzyciskZapisz_Click;
            AppCompatButton przyciskTest = FindViewById<AppCompatButton>(Resource.Id.PrzyciskTest);
            przyciskTest.Text = "Test";
            przyciskTest.Click += PrzyciskTest_Click;
            
        }       

        private void PrzyciskTest_Click(object sender, EventArgs e)
        {            
            if (!Zabezpieczenia())
            {
                return;
            }
            // The port is required only in SOCKET mode; in REST mode only the server name must be
            // filled in.
            if (string.IsNullOrEmpty(NazwaSerweraTekst.Text) || (Checkbox2.Checked && string.IsNullOrEmpty(PortText.Text)))
            {
                SnackBarMessage("Uzupełnij dane.");
                return;
            }
            if (Checkbox2.Checked)
            {
                // The check returns a message string, which is shown as-is in the snackbar,
                // whether it reports success or failure.
                SnackBarMessage(EllaTra.Klasy.ObslugaWatkow.SprawdzPolaczenieSocket(NazwaSerweraTekst.Text, PortText.Text));
                return;
            }
            SnackBarMessage(EllaTra.Klasy.ObslugaWatkow.SprawdzPolaczenieRest(NazwaSerweraTekst.Text));
        }
                
        private void Checkbox1_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (sender == null)
            {
                return;
            }
            // Setting Checked from code raises CheckedChange again when the state changes, so the
            // two handlers call each other; each one only reacts to the checkbox that raised the
            // event.
            AppCompatCheckBox CheckboxOnClick = (AppCompatCheckBox)sender;
            Checkbox1.Checked = CheckboxOnClick.Checked;
            // If neither box is checked, the port layout is left as it is, and Zabezpieczenia
            // later refuses to test or save.
            if (!CheckboxOnClick.Checked && !Checkbox2.Checked)
            {
                return;
            }
            // Checking REST unchecks SOCKET, which runs Checkbox2_CheckedChange with an unchecked
            // box, and that handler does nothing in that case.
            if (CheckboxOnClick.Checked)
            {
                Checkbox2.Checked = false;
                PortText.Text = string.Empty;
                PortLayout.Visibility = ViewStates.Gone;
            }
            else
            {
                PortLayout.Visibility = ViewStates.Visible;
            }            
        }
        /// <summary>
        /// This only reacts to being checked; unchecking SOCKET leaves the layout unchanged.
        /// </summary>
        private void Checkbox2_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (sender == null)
            {
                return;
            }
            AppCompatCheckBox CheckboxOnClick = (AppCompatCheckBox)sender;
            if (CheckboxOnClick.Checked)
            {
                // Unchecking REST here runs Checkbox1_CheckedChange, which takes its else branch
                // because SOCKET is already checked, and shows the port again.
                Checkbox1.Checked = false;
                PortLayout.Visibility = ViewStates.Visible;
            }            
        }

        private void PrzyciskZapisz_Click(object sender, EventArgs e)
        {
            if (!Zabezpieczenia())
            {
                return;
            }
            // The error message depends on the chosen mode, because the same field holds a REST
            // server name or a socket IP.
            if (string.IsNullOrEmpty(NazwaSerweraTekst.Text))
            {
                if (Checkbox1.Checked)
                {
                    SnackBarMessage("Wymagana nazwa serwera.");
                }
                else if (Checkbox2.Checked)
                {
                    SnackBarMessage("Wymagane ip do socketa.");
                }
                else
                {
                    SnackBarMessage("Należy wypełnić nazwę/ip w zależności od zaznaczonego pola.");
                }
                return;
            }
            if (string.IsNullOrEmpty(PortText.Text) && Checkbox2.Checked)
            {
                SnackBarMessage("Wymagany port do socketa.");
                return;
            }
            EllaTra.Klasy.Biezace.C.NazwaSerwera = NazwaSerweraTekst.Text;
            // Only a REST address gets a scheme; in socket mode the field holds a literal IP.
            if (Checkbox1.Checked && !EllaTra.Klasy.Biezace.C.NazwaSerwera.Contains("http"))
            {
                EllaTra.Klasy.Biezace.C.NazwaSerwera = "http://" + EllaTra.Klasy.Biezace.C.NazwaSerwera;
            }
            // In REST mode the port field was cleared when REST was chosen, so an empty port is
            // stored.
            EllaTra.Klasy.Biezace.C.Port = PortText.Text;
            if (Checkbox1.Checked)
            {
                EllaTra.Klasy.Biezace.C.TrybWysylki = EllaTra.Enumeratory.EnumTrybWysylki.REST;
            }
            else
            {
                EllaTra.Klasy.Biezace.C.TrybWysylki = EllaTra.Enumeratory.EnumTrybWysylki.SOCKET;                
            }
            EllaTra.BazaLokalna.ObslugaBazyLokalnej.Singleton.ZapiszConfig(EllaTra.Klasy.Biezace.C);
            // The configuration is reloaded after saving, so Biezace.C holds what the local
            // database returns rather than the object built from the form.
            EllaTra.Klasy.Biezace.C = EllaTra.BazaLokalna.ObslugaBazyLokalnej.Singleton.PobierzConfig();
            Finish();
        }                

        private bool Zabezpieczenia()
        {
            // If any view was not found, the method returns false without a message.
            if (Checkbox1 == null || Checkbox2 == null || NazwaSerweraLayout == null || NazwaSerweraTekst == null || PortLayout == null || PortText == null)
            {
                return false;
            }            
            // Both boxes checked fails silently, while neither checked shows a message.
            if(Checkbox1.Checked && Checkbox2.Checked)
            {
                return false;
            }
            if (!Checkbox1.Checked && !Checkbox2.Checked)
            {
                SnackBarMessage("Należy wybrać jedno z dwóch pól.");
                return false;
            }
            return true;
        }

        public void SnackBarMessage(string wiadomosc)
        {
            // The snackbar is anchored to the content root, so it works whatever the layout holds.
            Snackbar ErrorMessage = Snackbar.Make(this.FindViewById(Android.Resource.Id.Content), wiadomosc, Snackbar.LengthLong);
            ErrorMessage.View.SetBackgroundColor(Color.DarkGray);
            ErrorMessage.Show();
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }
    }
}
