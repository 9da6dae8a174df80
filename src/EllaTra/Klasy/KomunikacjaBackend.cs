using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace EllaTra.Klasy;

/// <summary>
/// One instance per request; StatusKomendy and KodBledu describe only the last call made through
/// it.
/// </summary>
public class KomunikacjaBackend
{
    /// <summary>
    /// Starts as NotFound, so a caller reading the status before any request never sees OK.
    /// </summary>
    HttpStatusCode m_StatusKomendy = HttpStatusCode.NotFound;

    public HttpStatusCode StatusKomendy
    {
        get { return m_StatusKomendy; }
        set { m_StatusKomendy = value; }
    }

    string m_KodBledu = string.Empty;


    public string KodBledu
    {
        get { return m_KodBledu; }
        set { m_KodBledu = value; }
    }

    /// <summary>
    /// Gzip stream is opened with leaveOpen true and closed before ToArray, so the trailer is
    /// flushed into memory first.
    /// </summary>
    public byte[] Compress(byte[] raw)
    {
        using MemoryStream memory = new();
        using (GZipStream gzip = new(memory, CompressionMode.Compress, true))
        {
            gzip.Write(raw, 0, raw.Length);
        }
        return memory.ToArray();
    }

    /// <summary>
    /// Reads in 4096-byte chunks until Read returns 0, so output of any length is collected.
    /// </summary>
    public byte[] Decompress(byte[] gzip)
    {
        using GZipStream stream = new(new MemoryStream(gzip), CompressionMode.Decompress);

        const int size = 4096;
        byte[] buffer = new byte[size];
        using MemoryStream memory = new();
        int count = 0;
        do
        {
            count = stream.Read(buffer, 0, size);
            if (count > 0)
            {
                memory.Write(buffer, 0, count);
            }
        }
        while (count > 0);
        return memory.ToArray();
    }

    public bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        return sslPolicyErrors == SslPolicyErrors.None;
    }

    /// <summary>
    /// Never throws for transport errors; returns an empty string on any failure and leaves the
    /// reason in StatusKomendy and KodBledu.
    /// </summary>
    public async Task<string> WyslijGETAsync(string AdresKoncowy)
    {
        // Sets a process-wide callback only once, so a callback installed elsewhere earlier is
        // left in place.
        if (ServicePointManager.ServerCertificateValidationCallback == null)
        {
            ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;
        }

        // Only absolute URIs pass, so a host without a scheme ends here with BadRequest.
        if (!Uri.TryCreate(AdresKoncowy, UriKind.Absolute, out var uri))
        {
            SetError(HttpStatusCode.BadRequest, $"Error in Address {AdresKoncowy}");
            return string.Empty;
        }

        try
        {
            using var odpowiedzSerwera = await GetResponseFromServerAsync(uri);

            if (odpowiedzSerwera == null)
            {
                SetError(HttpStatusCode.GatewayTimeout, "Brak odpowiedzi");
                return string.Empty;
            }

            using var strumienOdpowiedziSerwera = odpowiedzSerwera.GetResponseStream();
            if (strumienOdpowiedziSerwera == null)
            {
                SetError(HttpStatusCode.GatewayTimeout, "Brak odpowiedzi - brak strumienia");
                return string.Empty;
            }

            // Status comes from the response itself; a non-OK success code still yields an empty
            // result below.
            StatusKomendy = odpowiedzSerwera.StatusCode;
            KodBledu = odpowiedzSerwera.StatusDescription;

            using var streamReader = new StreamReader(strumienOdpowiedziSerwera);
            var wynik = await streamReader.ReadToEndAsync();

            return StatusKomendy == HttpStatusCode.OK ? wynik : string.Empty;
        }
        catch (WebException wex)
        {
            HandleWebException(wex);
            return string.Empty;
        }
        catch (Exception ex)
        {
            SetError(HttpStatusCode.Conflict, ex.Message);
            return string.Empty;
        }
    }

    private void SetError(HttpStatusCode code, string message)
    {
        StatusKomendy = code;
        KodBledu = message;
    }

    /// <summary>
    /// Timeout is 5000 ms; GetResponseAsync throws WebException for error status codes, handled in
    /// the caller.
    /// </summary>
    private async Task<HttpWebResponse?> GetResponseFromServerAsync(Uri uri)
    {
        HttpWebRequest requestHttpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
        requestHttpWebRequest.Timeout = 5000;
        requestHttpWebRequest.AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip;
        requestHttpWebRequest.Method = "GET";
        requestHttpWebRequest.ContentType = "text/html";
        requestHttpWebRequest.Accept = "application/json text/json text/x-json text/javascript application/xml text/xml text/html";
        requestHttpWebRequest.UserAgent = "EllaTra";

        return (HttpWebResponse)await requestHttpWebRequest.GetResponseAsync();
    }

    /// <summary>
    /// Starts with Conflict and the exception text, then overwrites them with the server's status
    /// and appends its body when a response exists.
    /// </summary>
    private void HandleWebException(WebException wexException)
    {
        StatusKomendy = HttpStatusCode.Conflict;
        KodBledu = wexException.Message;

        // Reading the error body can itself fail; the earlier values are then kept.
        try
        {
            using var response = (HttpWebResponse?)wexException.Response;
            if (response != null)
            {
                StatusKomendy = response.StatusCode;
                KodBledu = response.StatusDescription;

                using var stream = response.GetResponseStream();
                if (stream != null)
                {
                    using var reader = new StreamReader(stream);
                    var responseText = reader.ReadToEnd();
                    if (!string.IsNullOrEmpty(responseText))
                    {
                        KodBledu += $" {responseText}";
                    }
                }
            }
        }
        catch (Exception)
        {
            // Fallback jeśli odczyt odpowiedzi też się nie powiedzie
        }
    }
}
