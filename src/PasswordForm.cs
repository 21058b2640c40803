/*
 * Shows a parent-password dialog in two modes. In create mode (confirm true), two boxes must match
 * and hold at least 4 characters. In entry mode there is one box: Enter returns OK, and the only
 * button cancels. Callers read Password after the dialog closes, and can call
 * ClearPasswordAndFocus to reset the boxes for another try. Optional status text adds a bold green
 * row above the prompt.
 */
using System.Drawing;
using System.Windows.Forms;

namespace HomelandKidsPC;

internal sealed class PasswordForm : Form
{
    private readonly TextBox password = new() { UseSystemPasswordChar = true, Dock = DockStyle.Fill };
    private readonly TextBox confirmation = new() { UseSystemPasswordChar = true, Dock = DockStyle.Fill };
    private readonly bool requireConfirmation;

    public string Password => password.Text;

    public PasswordForm(string title, bool confirm, string statusText = "")
    {
        requireConfirmation = confirm;
        Text = title;
        StartPosition = FormStartPosition.CenterScreen;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = true;
        AutoScaleMode = AutoScaleMode.None;
        // Height follows the rows shown: create mode has two label/box pairs, while entry mode
        // adds 55 pixels only when the 62-pixel status row is present.
        ClientSize = confirm ? new Size(580, 340) : new Size(580, string.IsNullOrEmpty(statusText) ? 245 : 300);
        // Taken from Size after ClientSize is set, so the dialog keeps at least its laid-out outer
        // size.
        MinimumSize = Size;

        var layout = new TableLayoutPanel { Dock = DockStyle.Fill, Padding = new Padding(18, 14, 18, 10), ColumnCount = 1,
            RowCount = confirm ? 5 : (string.IsNullOrEmpty(statusText) ? 4 : 5) };
        layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
        // Tracks the next free row, so a status row pushes every later control down by one.
        var row = 0;
        if (!string.IsNullOrEmpty(statusText))
        {
            layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 62f));
            var status = new Label { Text = statusText, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Font = new Font(SystemFonts.MessageBoxFont, FontStyle.Bold), ForeColor = Color.DarkGreen };
            layout.Controls.Add(status, 0, row++);
        }

        layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 42f));
        layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 46f));
        var label = new Label { Text = confirm ? "Tạo mật khẩu phụ huynh (ít nhất 4 ký tự):" : "Nhập mật khẩu phụ huynh:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, AutoEllipsis = false, Font = SystemFonts.MessageBoxFont };
        layout.Controls.Add(label, 0, row++);
        password.Font = SystemFonts.MessageBoxFont;
        layout.Controls.Add(password, 0, row++);

        if (confirm)
        {
            layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 42f));
            layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 46f));
            var confirmLabel = new Label { Text = "Nhập lại mật khẩu để xác nhận:", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = SystemFonts.MessageBoxFont };
            confirmation.Font = SystemFonts.MessageBoxFont;
            layout.Controls.Add(confirmLabel, 0, row++);
            layout.Controls.Add(confirmation, 0, row++);
            // The trailing percent row takes the leftover height, so the fixed rows stay packed at
            // the top.
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
        }
        else layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));

        var bottom = new Panel { Dock = DockStyle.Bottom, Height = 64, Padding = new Padding(12, 8, 12, 8) };
        // In create mode the button validates and is the AcceptButton. In entry mode it returns
        // Cancel and is the CancelButton, so Escape cancels too and only Enter in the box yields
        // OK.
        var accept = new Button { Text = confirm ? "Xác nhận" : "Thoát", Width = 145, Height = 40, Dock = DockStyle.Right, Font = SystemFonts.MessageBoxFont };
        if (confirm)
        {
            // Validation runs in the handler instead of a fixed DialogResult, so a failed check
            // leaves the dialog open.
            accept.Click += (_, _) => ValidateAndAccept();
            AcceptButton = accept;
        }
        else
        {
            accept.DialogResult = DialogResult.Cancel;
            CancelButton = accept;
        }

        bottom.Controls.Add(accept);
        Controls.Add(layout);
        // Added after the fill layout, so it is docked first and the layout fills only the space
        // above it.
        Controls.Add(bottom);
        // Enter is an input key for the box, so the accept button does not take it first in
        // create mode.
        password.PreviewKeyDown += (_, e) => e.IsInputKey |= e.KeyCode == Keys.Enter;
        password.KeyDown += (_, e) =>
        {
            if (e.KeyCode != Keys.Enter) return;
            e.SuppressKeyPress = true;
            // In entry mode, setting DialogResult closes the modal dialog with no length check;
            // create mode moves on to the confirmation box instead.
            if (requireConfirmation) confirmation.Focus(); else DialogResult = DialogResult.OK;
        };
        confirmation.KeyDown += (_, e) =>
        {
            if (e.KeyCode != Keys.Enter) return;
            e.SuppressKeyPress = true;
            ValidateAndAccept();
        };
        // Focus is set once the window is visible, so typing starts in the first box.
        Shown += (_, _) => password.Focus();
    }

    /// <summary>
    /// Length is checked before matching. For example, "abc" typed twice fails on length and keeps
    /// both texts, while "abcd" then "abce" clears only the second box.
    /// </summary>
    private void ValidateAndAccept()
    {
        if (password.Text.Length < 4)
        {
            MessageBox.Show("Mật khẩu phải có ít nhất 4 ký tự.", "HOMELAND KIDS PC", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            password.Focus();
            return;
        }
        if (password.Text != confirmation.Text)
        {
            MessageBox.Show("Mật khẩu xác nhận không khớp. Vui lòng nhập lại.", "HOMELAND KIDS PC", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            confirmation.Clear();
            confirmation.Focus();
            return;
        }
        DialogResult = DialogResult.OK;
        Close();
    }

    /// <summary>
    /// Clears both boxes so a caller can reuse the same dialog after a rejected password.
    /// </summary>
    public void ClearPasswordAndFocus()
    {
        password.Clear();
        confirmation.Clear();
        password.Focus();
    }
}
