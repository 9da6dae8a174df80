using EllaTra.Enumeratory;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace EllaTra.Klasy;

/// <summary>
/// Owns the single background sender thread; it is started by the first Singleton access, not by
/// Start.
/// </summary>
public class ObslugaWatkow
{
    private static ObslugaWatkow ObslugaWatkowObiekt;
    
    private Thread Socket_Listener;
    public static bool ZatrzymajWatki = false;
    
    private static int Port;
    private static string IpString;
    private static Socket? z_Socket;
    private static IPEndPoint EndPoint;

    /// <summary>
    /// Not thread-safe; two first accesses at once could create two sender threads.
    /// </summary>
    public static ObslugaWatkow Singleton
    {
        get
        {
            if (ObslugaWatkowObiekt == null)
            {
                ObslugaWatkowObiekt = new ObslugaWatkow();
                try
                {
                    ObslugaWatkowObiekt.Socket_Listener = new Thread(ObslugaWatkowObiekt.PetlaWysylania)
                    {
                        Name = "SocketListener",
                        IsBackground = true,
                        Priority = ThreadPriority.Normal,
                    };
                    ObslugaWatkowObiekt.Socket_Listener.Start();
                }
                catch (Exception)
                {
                }
            }
            return ObslugaWatkowObiekt;
        }
    }

    public void Start()
    {
    }

    public static event EventHandler DopiszLog;

    /// <summary>
    /// Connects and disconnects once to test reachability, with its own socket and endpoint, so the
    /// sender thread's are left alone.
    /// </summary>
    public static string SprawdzPolaczenieSocket(string p_Nazwa, string p_Port)
    {
        Socket? z_Socket = null;
        try
        {
            if (!int.TryParse(p_Port, out int Port))
            {
                // Unparsable port text falls back to 7800, e.g. "" connects to 7800.
                Port = 7800;
            }
            // The endpoint is built from the typed values every time.
            IPEndPoint EndPoint = new IPEndPoint(IPAddress.Parse(p_Nazwa), Port);
            z_Socket = new Socket(EndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            z_Socket.SendTimeout = 3000;
            z_Socket.Connect(EndPoint);
            if (z_Socket.Connected)
            {
                z_Socket.Close();
                return "Posiada połączenie.";
            }
            else
            {
                return "Błąd połączenia.";
            }
        }
        catch (Exception)
        {
            if (z_Socket != null)
            {
                z_Socket.Close();
            }
            return "Błąd połączenia.";
        }
    }

    /// <summary>
    /// Runs on the thread pool and blocks the caller until done, up to about the 5 s request
    /// timeout.
    /// </summary>
    public static string SprawdzPolaczenieRest(string NazwaSerwera)
    {
        return Task.Run(() =>
        {
            if (string.IsNullOrWhiteSpace(NazwaSerwera))
            {
                return "Adres serwera nie może być pusty.";
            }

            if (!NazwaSerwera.StartsWith("http://") && !NazwaSerwera.StartsWith("https://"))
            {
                NazwaSerwera = "http://" + NazwaSerwera;
            }

            KomunikacjaBackend komunikacjaBackend = new KomunikacjaBackend();
            // Sends a probe query; success needs status OK and a non-empty body.
            var wynik = komunikacjaBackend.WyslijGETAsync($"{NazwaSerwera}?999999999").Result;

            if (komunikacjaBackend.StatusKomendy != HttpStatusCode.OK)
            {
                return $"Błąd przy łączeniu z serwerem. Kod błędu: {komunikacjaBackend.KodBledu}. Upewnij się, czy konfiguracja jest prawidłowa.";
            }
            
            if (string.IsNullOrWhiteSpace(wynik))
            {
                return $"Błąd przy komunikacji z serwerem. Kod błędu: {komunikacjaBackend.KodBledu}.";
            }

            return "Posiada połączenie.";
        }).Result;
    }

    /// <summary>
    /// Polls every 5 s when the queue is empty and every 1 s after a REST pass; ZatrzymajWatki ends
    /// the loop.
    /// </summary>
    public void PetlaWysylania()
    {
        while (!ZatrzymajWatki)
        {
            if (Biezace.ListaNumerow.Count > 0)
            {
                // Iterated under the lock, so the listener and a REST task wait until it is logged.
                lock (Biezace.ListaNumerow)
                {
                    foreach (string item in Biezace.ListaNumerow)
                    {
                        DopiszLog?.Invoke($"Do wysłania : " + item, EventArgs.Empty);
                    }
                }

                if (Biezace.C.TrybWysylki == EnumTrybWysylki.SOCKET)
                {
                    // True means a setup or connect failure already cleared the queue and slept,
                    // so the sleep below is skipped.
                    if (DzialanieNaSockecie())
                    {
                        continue;
                    }
                }
                if (Biezace.C.TrybWysylki == EnumTrybWysylki.REST)
                {
                    // Fire-and-forget; the next pass may start another task that then waits on the
                    // same lock.
                    DzialanieNaRescie();
                }
                Thread.Sleep(1000);
            }
            else
            {
                Thread.Sleep(5000);
            }
        }
    }

    /// <summary>
    /// Reads server and port from Biezace.C only in SOCKET mode; each socket batch calls it, so
    /// later saved settings are picked up.
    /// </summary>
    static void UzupelnianieDanychSocket()
    {
        if (Biezace.C.TrybWysylki == EnumTrybWysylki.SOCKET)
        {
            try
            {
                IpString = Biezace.C.NazwaSerwera;
                if (!int.TryParse(Biezace.C.Port, out Port))
                {
                    Port = 7800;
                }
            }
            catch (Exception)
            {
                IpString = "0.0.0.0";
                Port = 7800;
            }
        }
    }

    /// <summary>
    /// Sends each queued entry as a GET to "&lt;server&gt;/zaltaren?&lt;entry&gt;", then clears the
    /// whole queue whatever the results.
    /// </summary>
    public void DzialanieNaRescie()
    {
        Task.Run(() =>
        {
            lock (Biezace.ListaNumerow)
            {
                foreach (var item in Biezace.ListaNumerow)
                {
                    if (string.IsNullOrEmpty(item))
                    {
                        continue;
                    }
                    // Throws on an empty server name, which faults only this task and leaves the
                    // queue uncleared.
                    if (Biezace.C.NazwaSerwera[^1] != '/')
                    {
                        Biezace.C.NazwaSerwera += "/";
                    }
                    KomunikacjaBackend komunikacjaBackend = new KomunikacjaBackend();
                    var wynik = komunikacjaBackend.WyslijGETAsync($"{Biezace.C.NazwaSerwera}zaltaren?{item}").Result;

                    if (komunikacjaBackend.StatusKomendy != HttpStatusCode.OK)
                    {
                        DopiszLog?.Invoke($"Błąd przy wysyłaniu numeru na serwer. Upewnij się, czy konfiguracja jest prawidłowa." + wynik, EventArgs.Empty);
                    }
                    else if (wynik == string.Empty)
                    {
                        DopiszLog?.Invoke($"Błąd przy wysyłaniu numeru na serwer. " + komunikacjaBackend.KodBledu, EventArgs.Empty);
                    }
                    else
                    {
                        DopiszLog?.Invoke($"Przesłano : " + item + "\n" + wynik, EventArgs.Empty);
                    }
                }
                Biezace.ListaNumerow.Clear();
            }
        });
    }
    /// <summary>
    /// Returns true only when endpoint creation or connecting failed; the queue is then dropped,
    /// not retried.
    /// </summary>
    public bool DzialanieNaSockecie()
    {
        try
        {
            // Server and port are read for every batch, so the settings saved last are used.
            UzupelnianieDanychSocket();
            // IPAddress.Parse needs a literal IP; a host name throws and lands in the catch.
            EndPoint = new IPEndPoint(IPAddress.Parse(IpString), Port);
        }
        catch (Exception)
        {
            DopiszLog?.Invoke($"Błąd przy tworzeniu IPEndPoint. Upewnij się, czy konfiguracja jest prawidłowa.", EventArgs.Empty);
            lock (Biezace.ListaNumerow)
            {
                Biezace.ListaNumerow.Clear();
            }
            EndPoint = null;
            Thread.Sleep(3000);
            return true;
        }
        try
        {
            // A new connection per batch; every entry is sent as plain ASCII with no separator
            // between entries.
            z_Socket = new Socket(EndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            z_Socket.SendTimeout = 3000;
            z_Socket.Connect(EndPoint);
        }
        catch (Exception)
        {
            DopiszLog?.Invoke($"Błąd przy łączeniu z serwerem. Upewnij się, czy serwer jest włączony, oraz czy konfiguracja jest prawidłowa.", EventArgs.Empty);
            lock (Biezace.ListaNumerow)
            {
                Biezace.ListaNumerow.Clear();
            }
            z_Socket = null;
            Thread.Sleep(3000);
            return true;
        }
        if (z_Socket.Connected)
        {
            try
            {
                lock (Biezace.ListaNumerow)
                {
                    foreach (string item in Biezace.ListaNumerow)
                    {
                        if (!string.IsNullOrEmpty(item))
                        {
                            try
                            {
                                byte[] toSend = Encoding.ASCII.GetBytes(item);
                                z_Socket.Send(toSend, toSend.Length, SocketFlags.None);
                                DopiszLog?.Invoke($"Przesłano : " + item, EventArgs.Empty);
                            }
                            catch (Exception)
                            {
                                DopiszLog?.Invoke($"Błąd przy wysyłaniu numeru :  " + item + "  do POSa", EventArgs.Empty);
                            }
                        }
                    }
                    // Cleared even if some sends failed; those numbers are only logged.
                    Biezace.ListaNumerow.Clear();
                }

                if (z_Socket.IsBound)
                {
                    z_Socket.Close();
                    z_Socket = null;
                }
            }
            catch (Exception)
            {
                if (z_Socket.IsBound)
                {
                    z_Socket.Close();
                    z_Socket = null;
                }
            }
        }
        return false;
    }
}
