using LiteDB;
using EllaTra.Klasy;
using System;
using System.IO;
using System.Linq;

namespace EllaTra.BazaLokalna;

/// <summary>
/// Keeps one LiteDatabase open for the process, in NHCaller.db under local app data.
/// </summary>
public class ObslugaBazyLokalnej
{
    private static ObslugaBazyLokalnej ObslugaBazyLokalnejObiekt;
    private LiteDatabase BazaLokalnaNaUrzadzeniu;
    private readonly string KolekcjaKonfiguracji = "Konfiguracja";
    /// <summary>
    /// Lazy and not thread-safe; the database file opens on first access.
    /// </summary>
    public static ObslugaBazyLokalnej Singleton
    {
        get
        {
            if (ObslugaBazyLokalnejObiekt == null)
            {
                ObslugaBazyLokalnejObiekt = new ObslugaBazyLokalnej();
                ObslugaBazyLokalnejObiekt.UtworzLiteDB();
            }
            return ObslugaBazyLokalnejObiekt;
        }
    }
    public void UtworzLiteDB()
    {
        string pathDB = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NHCaller.db");
        BazaLokalnaNaUrzadzeniu = new LiteDatabase(pathDB);
    }
    public void ZapiszConfig(Config DaneKonfiguracji)
    {
        var col = BazaLokalnaNaUrzadzeniu.GetCollection<Config>(KolekcjaKonfiguracji, BsonAutoId.ObjectId);
        col.Upsert(DaneKonfiguracji);
    }
    /// <summary>
    /// Returns the first stored config, or a fresh default one when the collection is empty, never
    /// null.
    /// </summary>
    public Config PobierzConfig()
    {
        var col = BazaLokalnaNaUrzadzeniu.GetCollection<Config>(KolekcjaKonfiguracji, BsonAutoId.ObjectId);

        var zapytanie = col.FindAll().FirstOrDefault();

        if (zapytanie == null)
        {
            return new();
        }

        return zapytanie;
    }
    /// <summary>
    /// Removes all configs; PobierzConfig then returns defaults.
    /// </summary>
    public void UsunConfigi()
    {
        var col = BazaLokalnaNaUrzadzeniu.GetCollection(KolekcjaKonfiguracji, BsonAutoId.ObjectId);
        col.DeleteAll();
    }
}
