using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using Android.StandIn;
using CallerZALTAREN;
using EllaTra.BazaLokalna;
using EllaTra.Klasy;
using Plugin.Connectivity;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CallerZALTAREN.Tests;

/// <summary>
/// Each test gets a new stand-in phone with nothing saved; the app's LiteDB file lives in a
/// folder of the test run's own, apart from the phone run's.
/// </summary>
public abstract class PhoneTest
{
    [ModuleInitializer]
    internal static void KeepDatabaseApart() =>
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("callerzaltaren-tests").FullName);

    protected readonly StringWriter Output = new();
    protected Phone Phone;

    protected PhoneTest()
    {
        ObslugaBazyLokalnej.Singleton.UsunConfigi();
        Biezace.C = new();
        lock (Biezace.ListaNumerow)
        {
            Biezace.ListaNumerow.Clear();
        }
        CrossConnectivity.Current.IsConnected = true;
        Phone = new Phone(Output);
    }

    protected void Do(params string[] actions)
    {
        foreach (var action in actions)
        {
            Phone.Do(action);
        }
    }

    /// <summary>
    /// Launches the app and grants the permission through its dialogs.
    /// </summary>
    protected void StartGranted() => Do("launch", "press Dalej", "press Tak", "allow");

    /// <summary>
    /// What the phone prints for these actions alone.
    /// </summary>
    protected string Printed(params string[] actions)
    {
        Output.GetStringBuilder().Clear();
        Do(actions);
        return Output.ToString();
    }

    protected static int Port(TcpListener listener) => ((IPEndPoint)listener.LocalEndpoint).Port;

    /// <summary>
    /// Answers one HTTP request on the listener and gives its request line.
    /// </summary>
    protected static async Task<string> ServeHttp(TcpListener listener, string status, string body)
    {
        using var client = await listener.AcceptTcpClientAsync();
        var stream = client.GetStream();
        var reader = new StreamReader(stream);
        var request = await reader.ReadLineAsync() ?? string.Empty;
        while (!string.IsNullOrEmpty(await reader.ReadLineAsync()))
        {
        }
        await stream.WriteAsync(Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n{body}"));
        return request;
    }

    protected string LogView => Phone.Activities.OfType<MainActivity>().Single().Log.Text ?? string.Empty;

    protected void WaitForLog(string text)
    {
        for (var i = 0; i < 100 && !LogView.Contains(text); i++)
        {
            Do("wait 0.2");
        }
        Assert.Contains(text, LogView);
    }
}
