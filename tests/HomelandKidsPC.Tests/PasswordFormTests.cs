/*
 * Drives PasswordForm in its two modes, reaching its private boxes by name and calling protected
 * input methods through reflection. In creating mode, Enter in the first box moves focus to the
 * confirmation without accepting. A mismatched confirmation is refused with one message box, and a
 * matching one sets DialogResult.OK and exposes Password. In entering mode, Enter accepts at once,
 * the cancel button returns Cancel, and ClearPasswordAndFocus empties the box.
 */
namespace HomelandKidsPC.Tests;

public class PasswordFormTests
{
    [Fact]
    public void CreatingRefusesAMismatchThenAcceptsMatchingPasswords()
    {
        // The true flag gives the form a confirmation box; Show creates the window handles that
        // Message.Create and Focused rely on.
        using var form = new PasswordForm("HOMELAND KIDS PC", true);
        form.Show();
        var password = FormTest.Get<TextBox>(form, "password");
        var confirmation = FormTest.Get<TextBox>(form, "confirmation");
        var accept = (Button)form.AcceptButton;
        Assert.Equal("Xác nhận", accept.Text);

        // Enter in the first box goes through the message loop's pre-processing, where the accept
        // button may take it, and only then to the box; it must move on to the confirmation.
        password.Text = "abcd";
        // 0x100 is WM_KEYDOWN.
        var enter = Message.Create(password.Handle, 0x100, (IntPtr)Keys.Enter, IntPtr.Zero);
        Assert.Equal(0, FormTest.MessageBoxes(() =>
        {
            // This mimics the real dispatch order: the box's protected WndProc gets the key only
            // if pre-processing did not consume it, and no message box means validation never ran.
            if (password.PreProcessControlMessage(ref enter) != PreProcessControlState.MessageProcessed)
                typeof(TextBox).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(password, new object[] { enter });
        }));
        Assert.True(confirmation.Focused);
        Assert.Equal(DialogResult.None, form.DialogResult);

        confirmation.Text = "abce";
        // "abce" differs from "abcd", so the click shows exactly one message box, keeps the form
        // open and empties only the confirmation.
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
        // False selects entering mode, which has no confirmation box; the third argument is an
        // extra message for the form.
        using var form = new PasswordForm("HOMELAND KIDS PC", false, "Đã lưu cài đặt.");
        form.Show();
        var password = FormTest.Get<TextBox>(form, "password");
        var cancel = (Button)form.CancelButton;
        Assert.Equal("Thoát", cancel.Text);
        Assert.Equal(DialogResult.Cancel, cancel.DialogResult);

        password.Text = "abcd";
        var enter = new KeyEventArgs(Keys.Enter);
        // Here Enter alone accepts, and SuppressKeyPress being true means no KeyPress character
        // follows into the box.
        typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(password, new object[] { enter });
        Assert.Equal(DialogResult.OK, form.DialogResult);
        Assert.True(enter.SuppressKeyPress);

        form.ClearPasswordAndFocus();
        Assert.Equal("", form.Password);
    }
}
