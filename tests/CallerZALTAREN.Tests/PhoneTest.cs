using System.Runtime.CompilerServices;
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
    protected readonly Phone Phone;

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
