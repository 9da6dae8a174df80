using System.Net;
using System.Net.Sockets;
using Android.StandIn;
using EllaTra.BazaLokalna;
using EllaTra.Enumeratory;
using EllaTra.Klasy;
using Xunit;

namespace CallerZALTAREN.Tests;

public class SettingsTests : PhoneTest
{
    [Fact]
    public void SavedSettingsReopenInTheirMode()
    {
        StartGranted();
        // Saving with the default mode checked closes the settings screen, and reopening it must
        // show the typed values with Checkbox2 still checked.
        Assert.Contains("activity finished: ActivityKonfiguracja", Printed("type NazwaSerweraText 127.0.0.1", "type PortText 7800", "tap PrzyciskZapisz"));
        var socket = Printed("menu akcja_konfiguracja", "screen");
        Assert.Contains("NazwaSerweraText: 127.0.0.1\n", socket);
        Assert.Contains("PortText: 7800\n", socket);
        Assert.Contains("Checkbox2: checked", socket);

        Do("tap Checkbox1", "type NazwaSerweraText 127.0.0.1:8080", "tap PrzyciskZapisz");
        // A fresh Phone after clearing Biezace.C makes the second start show what was stored, not
        // what is still on screen.
        Biezace.C = new();
        Phone = new Phone(Output);
        StartGranted();
        var rest = Printed("menu akcja_konfiguracja", "screen");
        Assert.Contains("NazwaSerweraText: http://127.0.0.1:8080\n", rest);
        Assert.Contains("PortLayout: hint: Port (gone)", rest);
        Assert.Contains("PortText: \n", rest);
        Assert.Contains("Checkbox1: checked", rest);
        Assert.Contains("Checkbox2: not checked", rest);
    }

    [Fact]
    public void IncompleteSettingsAreRefusedWithTheirMessage()
    {
        StartGranted();
        Assert.Contains("snackbar: Uzupełnij dane.", Printed("tap PrzyciskTest"));
        Assert.Contains("snackbar: Wymagane ip do socketa.", Printed("tap PrzyciskZapisz"));
        Assert.Contains("snackbar: Wymagany port do socketa.", Printed("type NazwaSerweraText 127.0.0.1", "tap PrzyciskZapisz"));
        Assert.Contains("snackbar: Wymagana nazwa serwera.", Printed("tap Checkbox1", "type NazwaSerweraText", "tap PrzyciskZapisz"));
        // The second tap unchecks Checkbox1 and leaves no mode chosen.
        Assert.Contains("snackbar: Należy wybrać jedno z dwóch pól.", Printed("tap Checkbox1", "tap PrzyciskZapisz"));
        Assert.Contains("PortLayout: hint: Port\n", Printed("tap Checkbox2", "screen"));
        // No refused save may store a config, so the ID stays 0.
        Assert.Equal(0, ObslugaBazyLokalnej.Singleton.PobierzConfig().ID);
    }

    [Fact]
    public async Task TestButtonTriesTheTypedAddress()
    {
        StartGranted();
        // Port 0 lets the system pick a free port, so tests cannot clash on a fixed one.
        var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        Do("type NazwaSerweraText 127.0.0.1", $"type PortText {Port(socket)}");
        Assert.Contains("snackbar: Posiada połączenie.", Printed("tap PrzyciskTest"));
        socket.Stop();
        Assert.Contains("snackbar: Błąd połączenia.", Printed("tap PrzyciskTest"));

        var rest = new TcpListener(IPAddress.Loopback, 0);
        rest.Start();
        var probe = ServeHttp(rest, "200 OK", "ok");
        Do("tap Checkbox1", $"type NazwaSerweraText 127.0.0.1:{Port(rest)}");
        Assert.Contains("snackbar: Posiada połączenie.", Printed("tap PrzyciskTest"));
        // The probe must be a GET to the root path with the 999999999 query.
        Assert.StartsWith("GET /?999999999 ", await probe);
        // The next tap is answered by this listener, so the error text carries the status phrase
        // and the body.
        _ = ServeHttp(rest, "500 Internal Server Error", "down");
        Assert.Contains("Kod błędu: Internal Server Error down.", Printed("tap PrzyciskTest"));
        rest.Stop();
    }

    [Fact]
    public void RemovedConfigsLeaveANewUnsavedOne()
    {
        ObslugaBazyLokalnej.Singleton.ZapiszConfig(new Config { NazwaSerwera = "127.0.0.1", TrybWysylki = EnumTrybWysylki.SOCKET });
        Assert.True(ObslugaBazyLokalnej.Singleton.PobierzConfig().ID > 0);
        ObslugaBazyLokalnej.Singleton.UsunConfigi();
        // With nothing stored, an unsaved config with ID 0 and an empty name comes back.
        var config = ObslugaBazyLokalnej.Singleton.PobierzConfig();
        Assert.Equal(0, config.ID);
        Assert.Equal(string.Empty, config.NazwaSerwera);
    }
}
