namespace HomelandKidsPC.Tests;

public class PasswordFormTests
{
    [Fact]
    public void CreatingRefusesAMismatchThenAcceptsMatchingPasswords()
    {
        using var form = new PasswordForm("HOMELAND KIDS PC", true);
        form.Show();
        var password = FormTest.Get<TextBox>(form, "password");
        var confirmation = FormTest.Get<TextBox>(form, "confirmation");
        var accept = (Button)form.AcceptButton;
        Assert.Equal("Xác nhận", accept.Text);

        password.Text = "abcd";
        confirmation.Text = "abce";
        Assert.Equal(1, FormTest.MessageBoxes(accept.PerformClick));
        Assert.Equal(DialogResult.None, form.DialogResult);
        Assert.Equal("abcd", password.Text);
        Assert.Equal("", confirmation.Text);

        confirmation.Text = "abcd";
        Assert.Equal(0, FormTest.MessageBoxes(accept.PerformClick));
        Assert.Equal(DialogResult.OK, form.DialogResult);
        Assert.Equal("abcd", form.Password);
    }

    [Fact]
    public void EnteringAcceptsOnEnterCancelsOnThoatAndClears()
    {
        using var form = new PasswordForm("HOMELAND KIDS PC", false, "Đã lưu cài đặt.");
        form.Show();
        var password = FormTest.Get<TextBox>(form, "password");
        var cancel = (Button)form.CancelButton;
        Assert.Equal("Thoát", cancel.Text);
        Assert.Equal(DialogResult.Cancel, cancel.DialogResult);

        password.Text = "abcd";
        var enter = new KeyEventArgs(Keys.Enter);
        typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(password, new object[] { enter });
        Assert.Equal(DialogResult.OK, form.DialogResult);
        Assert.True(enter.SuppressKeyPress);

        form.ClearPasswordAndFocus();
        Assert.Equal("", form.Password);
    }
}
