/*
 * Adds an OK and a Cancel button at the given top, placed from the right edge of the dialog's
 * client area, and makes them its AcceptButton and CancelButton so that Enter and Escape close it
 * with the matching DialogResult.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Torrira.WebService.DataManager.Client
{
    /// <summary>
    /// The OK and Cancel buttons of the client's dialogs, at the bottom right.
    /// </summary>
    internal static class OkCancelButtons
    {
        public static void Add(Form _dialog, int _top)
        {
            Button okButton = new Button();
            okButton.Text = ResourceProvider.GetString("Global_OK");
            okButton.DialogResult = DialogResult.OK;
            // Positions read ClientSize, so call after setting it: a 320-wide dialog gets OK at x
            // 150 and Cancel at x 235.
            okButton.Location = new Point(_dialog.ClientSize.Width - 170, _top);
            Button cancelButton = new Button();
            cancelButton.Text = ResourceProvider.GetString("Global_Cancel");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(_dialog.ClientSize.Width - 85, _top);
            _dialog.Controls.Add(okButton);
            _dialog.Controls.Add(cancelButton);
            _dialog.AcceptButton = okButton;
            _dialog.CancelButton = cancelButton;
        }
    }
}
