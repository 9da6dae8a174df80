using LiteDB;
using EllaTra.Enumeratory;

namespace EllaTra.Klasy;

public class Config
{
    /// <summary>
    /// LiteDB key for this record; ZapiszConfig upserts on it, so a saved object with the same ID
    /// replaces the earlier one.
    /// </summary>
    [BsonId]
    int m_ID;
    EnumTrybWysylki m_TrybWysylki;

    public int ID
    {
        get { return m_ID; }
        set { m_ID = value; }
    }
    public EnumTrybWysylki TrybWysylki
    {
        get { return m_TrybWysylki; }
        set { m_TrybWysylki = value; }
    }
    /// <summary>
    /// Host or IP in SOCKET mode, base address in REST mode; DzialanieNaRescie appends a trailing
    /// "/" to it in place.
    /// </summary>
    public string NazwaSerwera
    {
        get { return m_NazwaSerwera; }
        set { m_NazwaSerwera = value; }
    }
    /// <summary>
    /// Kept as text; callers fall back to 7800 when it does not parse as an integer.
    /// </summary>
    public string Port
    {
        get { return m_Port; }
        set { m_Port = value; }
    }

    string m_NazwaSerwera = string.Empty;
    string m_Port = string.Empty;

}
