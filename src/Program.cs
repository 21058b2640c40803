namespace HomelandKidsPC;

internal static class Program
{
    [STAThread]
    static void Main()
    {
        Application.EnableVisualStyles();
        // Under Mono ApplicationData is ~/.config.
        var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "HomelandKidsPC", "settings.xml");
        var settings = Settings.Load(path);
        if (string.IsNullOrEmpty(settings.PasswordHash))
        {
            using var create = new PasswordForm("HOMELAND KIDS PC", true);
            if (create.ShowDialog() != DialogResult.OK) return;
            settings.PasswordHash = Settings.HashPassword(create.Password);
            settings.Save(path);
        }

        var status = "";
        while (true)
        {
            using var entry = new PasswordForm("HOMELAND KIDS PC", false, status);
            // A wrong password cancels the close, so the same dialog stays open for another try.
            entry.FormClosing += (_, e) =>
            {
                if (entry.DialogResult != DialogResult.OK || Settings.HashPassword(entry.Password) == settings.PasswordHash) return;
                e.Cancel = true;
                MessageBox.Show("Mật khẩu không đúng.", "HOMELAND KIDS PC", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                entry.ClearPasswordAndFocus();
            };
            // Thoát and Escape end the program.
            if (entry.ShowDialog() != DialogResult.OK) return;

            // The protection switch is saved as soon as it changes, even if the form is then closed without saving.
            using var form = new SettingsForm(settings, _ => settings.Save(path));
            status = "";
            if (form.ShowDialog() != DialogResult.OK) continue;
            if (form.NewPassword != "") settings.PasswordHash = Settings.HashPassword(form.NewPassword);
            settings.Save(path);
            status = "Đã lưu cài đặt.";
        }
    }
}
