/*
 * Checks that Settings round-trips through Save and Load. Every field written to a fresh temporary
 * folder comes back, and a missing file yields the defaults with no password hash. HashPassword
 * gives a fixed result for one input and different results for different inputs.
 */
namespace HomelandKidsPC.Tests;

public class SettingsTests
{
    [Fact]
    public void SaveThenLoadGivesEverythingBack()
    {
        // The GUID folder keeps runs apart and does not exist yet, so the test relies on Save
        // creating it.
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "settings.xml");
        new Settings
        {
            ProtectionEnabled = true, UseCycleEnabled = true, UseMinutes = 45, LockMinutes = 10, IdleShutdownEnabled = true, IdleShutdownMinutes = 20,
            FreeWindows = { new TimeWindow { Start = "08:00", End = "09:30" } }, RestrictedWindows = { new TimeWindow { Start = "22:00", End = "06:00" } },
            FreeEnabled = true, PasswordHash = Settings.HashPassword("abcd"),
        }.Save(path);

        var loaded = Settings.Load(path);
        // The folder is deleted before any assertion, so a failing check still leaves no files
        // behind.
        Directory.Delete(Path.GetDirectoryName(path), true);
        Assert.True(loaded.ProtectionEnabled && loaded.UseCycleEnabled && loaded.IdleShutdownEnabled && loaded.FreeEnabled);
        Assert.Equal((45, 10, 20), (loaded.UseMinutes, loaded.LockMinutes, loaded.IdleShutdownMinutes));
        Assert.Equal(("08:00", "09:30"), (loaded.FreeWindows.Single().Start, loaded.FreeWindows.Single().End));
        Assert.Equal(("22:00", "06:00"), (loaded.RestrictedWindows.Single().Start, loaded.RestrictedWindows.Single().End));
        Assert.Equal(Settings.HashPassword("abcd"), loaded.PasswordHash);
    }

    [Fact]
    public void LoadingAMissingFileGivesTheDefaults()
    {
        // This path is never created, so Load must return defaults rather than throw.
        var loaded = Settings.Load(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "settings.xml"));
        // The defaults are 30 use minutes, 15 locked minutes and 30 idle minutes.
        Assert.Equal((30, 15, 30), (loaded.UseMinutes, loaded.LockMinutes, loaded.IdleShutdownMinutes));
        Assert.Empty(loaded.FreeWindows);
        Assert.True(string.IsNullOrEmpty(loaded.PasswordHash));
    }

    [Fact]
    public void HashMatchesOnlyItsOwnPassword()
    {
        // Pinning the exact output means a changed hashing scheme fails here, since it would no
        // longer match stored hashes.
        Assert.Equal("88dae58ec75d3732538443d1e820b4cd1e2fe28258f247c6e859faaf4df55a26", Settings.HashPassword("abcd"));
        Assert.NotEqual(Settings.HashPassword("abcd"), Settings.HashPassword("abce"));
    }
}
