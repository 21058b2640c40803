/*
 * Exercises SettingsForm through its named private controls and fields, checking behaviour against
 * the Settings object handed to the constructor. Free and restricted time windows are added,
 * refused on overlap, removed, and written on save. Use-cycle, idle-shutdown and new-password
 * fields are checked, and a refused save shows one message box and leaves Settings unchanged. The
 * protection switch writes and calls the callback without a save. The private static helpers
 * TryNormalizeTime and HasOverlap are called directly by reflection.
 */
namespace HomelandKidsPC.Tests;

public class SettingsFormTests
{
    // Types the times into one list's boxes ("free" or "restricted"), clicks its Thêm button and
    // returns how many message boxes it showed.
    static int AddWindow(SettingsForm form, string list, string start, string end)
    {
        FormTest.Get<TextBox>(form, list + "StartInput").Text = start;
        FormTest.Get<TextBox>(form, list + "EndInput").Text = end;
        // Only "free" selects addFreeButton; any other list name falls through to
        // addRestrictedButton.
        var add = FormTest.Get<Button>(form, list == "free" ? "addFreeButton" : "addRestrictedButton");
        return FormTest.MessageBoxes(add.PerformClick);
    }

    [Fact]
    public void TimeWindowsAreAddedRefusedRemovedAndSaved()
    {
        var settings = new Settings { LunchEnabled = true, BedtimeEnabled = true };
        // The callback receives protection changes; these tests discard them except the switch
        // test.
        using var form = new SettingsForm(settings, _ => { });
        form.Show();
        // Each entry pairs a window with its row panel, whose Controls[0] is the text label and
        // Controls[1] the remove button.
        var freeItems = FormTest.Get<List<(TimeWindow Window, Panel Row)>>(form, "freeItems");

        // "8" and "9:3" normalise to 08:00 and 09:30, and the row shows them joined by an en dash
        // with two spaces each side.
        Assert.Equal(0, AddWindow(form, "free", "8", "9:3"));
        Assert.Equal("08:00  –  09:30", freeItems.Single().Row.Controls[0].Text);
        // 09:00–10:00 overlaps 08:00–09:30, so one message box appears and nothing is added.
        Assert.Equal(1, AddWindow(form, "free", "9", "10"));
        Assert.Single(freeItems);
        // 22:00–06:00 wraps past midnight but does not reach 08:00, so it is accepted as the
        // second row.
        Assert.Equal(0, AddWindow(form, "free", "22", "6"));
        var night = freeItems[1].Row;
        ((Button)night.Controls[1]).PerformClick();
        // Removing the night row drops it from freeItems and from the freeGroup controls.
        Assert.Single(freeItems);
        Assert.DoesNotContain(night, FormTest.Get<GroupBox>(form, "freeGroup").Controls.Cast<Control>());
        // "1200" reads as 12:00 and "13" as 13:00.
        Assert.Equal(0, AddWindow(form, "restricted", "1200", "13"));

        FormTest.Get<Button>(form, "saveButton").PerformClick();
        Assert.Equal(DialogResult.OK, form.DialogResult);
        Assert.Equal(("08:00", "09:30"), (settings.FreeWindows.Single().Start, settings.FreeWindows.Single().End));
        Assert.Equal(("12:00", "13:00"), (settings.RestrictedWindows.Single().Start, settings.RestrictedWindows.Single().End));
        Assert.True(settings.FreeEnabled);
        // Saving wrote LunchEnabled and BedtimeEnabled as false, although the Settings began with
        // both set.
        Assert.False(settings.LunchEnabled);
        Assert.False(settings.BedtimeEnabled);
    }

    [Fact]
    public void UseCycleAndIdleShutdownAreSaved()
    {
        var settings = new Settings { IdleShutdownMinutes = 5000 };
        using var form = new SettingsForm(settings, _ => { });
        form.Show();
        var idle = FormTest.Get<NumericUpDown>(form, "idle");
        // 5000 exceeds the box's range, so it shows 1440, one day in minutes.
        Assert.Equal(1440, idle.Value);

        FormTest.Get<CheckBox>(form, "useCycle").Checked = true;
        FormTest.Get<NumericUpDown>(form, "use").Value = 45;
        FormTest.Get<NumericUpDown>(form, "locked").Value = 10;
        FormTest.Get<CheckBox>(form, "idleEnabled").Checked = true;
        idle.Value = 20;
        FormTest.Get<Button>(form, "saveButton").PerformClick();

        Assert.Equal(DialogResult.OK, form.DialogResult);
        Assert.True(settings.UseCycleEnabled);
        Assert.Equal((45, 10), (settings.UseMinutes, settings.LockMinutes));
        Assert.True(settings.IdleShutdownEnabled);
        Assert.Equal(20, settings.IdleShutdownMinutes);
    }

    [Fact]
    public void NewPasswordIsRefusedOnMismatchAndTrimmedOnSave()
    {
        var settings = new Settings();
        using var form = new SettingsForm(settings, _ => { });
        form.Show();
        // Checked before the refused save, so UseCycleEnabled staying false proves nothing was
        // written.
        FormTest.Get<CheckBox>(form, "useCycle").Checked = true;
        var newPassword = FormTest.Get<TextBox>(form, "newPassword");
        var confirmPassword = FormTest.Get<TextBox>(form, "confirmPassword");
        var save = FormTest.Get<Button>(form, "saveButton");

        newPassword.Text = " wxyz ";
        confirmPassword.Text = " wxy1 ";
        // Trimmed, the values are "wxyz" and "wxy1", a mismatch.
        Assert.Equal(1, FormTest.MessageBoxes(save.PerformClick));
        Assert.Equal(DialogResult.None, form.DialogResult);
        Assert.True(form.Visible);
        Assert.False(settings.UseCycleEnabled);

        confirmPassword.Text = " wxyz ";
        Assert.Equal(0, FormTest.MessageBoxes(save.PerformClick));
        Assert.Equal(DialogResult.OK, form.DialogResult);
        // NewPassword carries the trimmed text, without the surrounding spaces.
        Assert.Equal("wxyz", form.NewPassword);
    }

    [Fact]
    public void ProtectionSwitchWritesAndNotifiesAtOnce()
    {
        var settings = new Settings();
        bool? notified = null;
        using var form = new SettingsForm(settings, on => notified = on);
        form.Show();

        FormTest.Get<CheckBox>(form, "protectionSwitch").Checked = true;
        Assert.True(settings.ProtectionEnabled);
        Assert.True(notified);
        Assert.Equal(DialogResult.None, form.DialogResult);
    }

    [Fact]
    public void TryNormalizeTimeAcceptsShortFormsAndRefusesOutOfRange()
    {
        // Three digits read as H plus MM ("830"), and a single digit after the colon is taken as
        // tens of minutes ("8:3" gives 08:30).
        foreach (var (raw, expected) in new[] { ("8", "08:00"), ("830", "08:30"), ("0830", "08:30"), ("8:3", "08:30"), ("8:03", "08:03") })
        {
            // Invoke writes the out parameter back into args[1], which is where the normalised
            // text is read.
            var args = new object[] { raw, null! };
            Assert.True((bool)FormTest.Call(typeof(SettingsForm), "TryNormalizeTime", args), raw);
            Assert.Equal(expected, args[1]);
        }
        // These cover hour 24, minute 60, five digits, empty minutes and a non-digit.
        foreach (var raw in new[] { "24", "2460", "12345", "8:", "a" })
            Assert.False((bool)FormTest.Call(typeof(SettingsForm), "TryNormalizeTime", raw, null!), raw);
    }

    [Fact]
    public void HasOverlapWrapsPastMidnightAndExcludesTheEndMinute()
    {
        static bool Overlap(params string[] times) => (bool)FormTest.Call(typeof(SettingsForm), "HasOverlap",
            Enumerable.Range(0, times.Length / 2).Select(i => new TimeWindow { Start = times[2 * i], End = times[2 * i + 1] }).ToList());

        // 22:00–06:00 runs past midnight up to 06:00, so it covers 05:00–06:00 and overlaps
        // 05:00–07:00.
        Assert.True(Overlap("22:00", "06:00", "05:00", "07:00"));
        // The end minute is excluded, so a window ending at 09:00 only touches one starting then.
        Assert.False(Overlap("08:00", "09:00", "09:00", "10:00"));
    }
}
