using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace HomelandKidsPC;

/// <summary>
/// A daily time window, with Start and End as HH:mm strings. End before Start wraps past midnight.
/// </summary>
public class TimeWindow
{
    public string Start { get; set; } = "";
    public string End { get; set; } = "";
}

/// <summary>
/// What the parent sets in SettingsForm, and the parent password's hash. The defaults match the
/// form's own starting values.
/// </summary>
public class Settings
{
    public bool ProtectionEnabled { get; set; }
    public bool UseCycleEnabled { get; set; }
    public int UseMinutes { get; set; } = 30;
    public int LockMinutes { get; set; } = 15;
    public bool IdleShutdownEnabled { get; set; }
    public int IdleShutdownMinutes { get; set; } = 30;
    public List<TimeWindow> FreeWindows { get; set; } = new();
    public List<TimeWindow> RestrictedWindows { get; set; } = new();
    public bool FreeEnabled { get; set; }
    public bool LunchEnabled { get; set; }
    public bool BedtimeEnabled { get; set; }
    /// <summary>
    /// SHA-256 of the parent password as hex, so the password itself is never stored. Null until one is created.
    /// </summary>
    public string PasswordHash { get; set; }

    public static string HashPassword(string password)
    {
        using var sha = SHA256.Create();
        return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(password)).Select(b => b.ToString("x2")));
    }

    /// <summary>
    /// A missing file gives the defaults, as on the first start.
    /// </summary>
    public static Settings Load(string path)
    {
        if (!File.Exists(path)) return new Settings();
        using var stream = File.OpenRead(path);
        return (Settings)new XmlSerializer(typeof(Settings)).Deserialize(stream);
    }

    public void Save(string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using var stream = File.Create(path);
        new XmlSerializer(typeof(Settings)).Serialize(stream, this);
    }
}
