using System.Collections.Generic;

namespace EllaTra.Klasy;

/// <summary>
/// Shared process-wide state; the phone listener adds numbers and the sender thread drains them
/// under a lock on ListaNumerow.
/// </summary>
public static class Biezace
{
    public static Config C = new();
    public static List<string> ListaNumerow = new();
    public static string MojNumer = string.Empty;
}
