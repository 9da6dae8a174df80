namespace EllaTra.Enumeratory;

/// <summary>
/// How queued numbers reach the outside system: an HTTP GET per entry, or plain text over a TCP
/// socket.
/// </summary>
public enum EnumTrybWysylki
{
    REST,
    SOCKET
}
