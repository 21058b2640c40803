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
/// What the parent sets in SettingsForm. The defaults match the form's own starting values.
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
}
