using System;
using System.Windows.Forms;

namespace Obrotro.Console.CommonControls.DialogHost
{
    /// <summary>
    /// Shows a modal dialog over the console's window.
    /// </summary>
    public interface IDialogHost
    {
        /// <summary>
        /// Returns true when the dialog was closed with OK.
        /// </summary>
        bool ShowDialog(CommonDialog dialog);
    }

    /// <summary>
    /// Shows dialogs owned by the given window, or by the active window when that is null.
    /// </summary>
    public class DefaultDialogHost : IDialogHost
    {
        private readonly IWin32Window _owner;

        public DefaultDialogHost(IWin32Window owner)
        {
            _owner = owner;
        }

        public bool ShowDialog(CommonDialog dialog)
        {
            if (dialog == null)
            {
                throw new ArgumentNullException("dialog");
            }

            return (_owner == null ? dialog.ShowDialog() : dialog.ShowDialog(_owner)) == DialogResult.OK;
        }
    }
}
