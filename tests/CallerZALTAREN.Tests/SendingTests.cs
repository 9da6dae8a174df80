using System.Net;
using System.Net.Sockets;
using System.Text;
using Android.Telephony;
using EllaTra.Klasy;
using Plugin.Connectivity;
using Xunit;

namespace CallerZALTAREN.Tests;

public class SendingTests : PhoneTest
{
    static string Received(TcpListener listener)
    {
        // The 20-second limit fails a call that is never sent instead of hanging. ReadToEnd
        // returns only when the app closes the connection, so the exact match requires one message
        // per connection.
        using var client = listener.AcceptTcpClientAsync().WaitAsync(TimeSpan.FromSeconds(20)).Result;
        return new StreamReader(client.GetStream(), Encoding.ASCII).ReadToEnd();
    }

    void SaveSocket(TcpListener listener) =>
        Do("type NazwaSerweraText 127.0.0.1", $"type PortText {Port(listener)}", "tap PrzyciskZapisz");

    [Fact]
    public void SocketModeSendsTheCallToTheSavedAddress()
    {
        // Port 0 lets the system pick a free port, which Port reads back.
        var crm = new TcpListener(IPAddress.Loopback, 0);
        crm.Start();
        StartGranted();
        SaveSocket(crm);
        Do("call ringing 600100200");
        Assert.Equal("Incoming: 600100200", Received(crm));
        WaitForLog("Przesłano : Incoming: 600100200");
        Assert.Contains("Do wysłania : Incoming: 600100200", LogView);

        // Even after the screen is finished and launched again, the next call still goes to the
        // saved address.
        Do("back", "launch", "call offhook 600100200");
        Assert.Equal("Answered: 600100200", Received(crm));
        crm.Stop();
    }

    [Fact]
    public async Task RestModeSendsTheCallAsAGet()
    {
        var crm = new TcpListener(IPAddress.Loopback, 0);
        crm.Start();
        StartGranted();
        Do("tap Checkbox1", $"type NazwaSerweraText 127.0.0.1:{Port(crm)}", "tap PrzyciskZapisz", "call offhook 600100200");
        // The call text travels in the query string, with its space encoded as %20.
        Assert.StartsWith("GET /zaltaren?Outgoing:%20600100200 ", await ServeHttp(crm, "200 OK", "accepted"));
        WaitForLog("Przesłano : Outgoing: 600100200\naccepted");
        crm.Stop();
    }

    [Fact]
    public void DetectorQueuesEachCallOnce()
    {
        var detector = new PhoneCallDetector();
        // The list is shared and static, so the lock keeps other code out until it is checked and
        // emptied for later tests.
        lock (Biezace.ListaNumerow)
        {
            detector.OnCallStateChanged(CallState.Ringing, "600100200");
            detector.OnCallStateChanged(CallState.Ringing, "600100200");
            detector.OnCallStateChanged(CallState.Offhook, "600100200");
            detector.OnCallStateChanged(CallState.Idle, "600100200");
            detector.OnCallStateChanged(CallState.Offhook, "600300400");
            CrossConnectivity.Current.IsConnected = false;
            detector.OnCallStateChanged(CallState.Ringing, "600500600");
            // A repeated Ringing queues one entry, Offhook after Ringing means answered, Offhook
            // alone means outgoing, Idle adds nothing, and a call while offline is not queued.
            Assert.Equal(new[] { "Incoming: 600100200", "Answered: 600100200", "Outgoing: 600300400" }, Biezace.ListaNumerow);
            Biezace.ListaNumerow.Clear();
        }
    }

    [Fact]
    public void ChangedSocketAddressIsUsedForTheNextCall()
    {
        var first = new TcpListener(IPAddress.Loopback, 0);
        var second = new TcpListener(IPAddress.Loopback, 0);
        first.Start();
        second.Start();
        StartGranted();
        SaveSocket(first);
        Do("call ringing 600100200");
        Assert.Equal("Incoming: 600100200", Received(first));
        WaitForLog("Przesłano : Incoming: 600100200");
        first.Stop();

        Do("menu akcja_konfiguracja", $"type PortText {Port(second)}");
        Assert.Contains("snackbar: Posiada połączenie.", Printed("tap PrzyciskTest"));
        // The test button connects without sending, so the server reads an empty string.
        Assert.Equal(string.Empty, Received(second));
        Do("tap PrzyciskZapisz", "call ringing 600300400");
        Assert.Equal("Incoming: 600300400", Received(second));
        second.Stop();
    }

    [Fact]
    public void CompressedBytesComeBackWhole()
    {
        var backend = new KomunikacjaBackend();
        // Twenty characters repeated 500 times make 10,000 highly repetitive bytes, and every one
        // must come back unchanged.
        var raw = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("Incoming: 600100200;", 500)));
        Assert.Equal(raw, backend.Decompress(backend.Compress(raw)));
    }
}
