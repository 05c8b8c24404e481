using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using Obrotro.Console.CommonControls.DazzleResources;
using Obrotro.DeliveryServices.Admin.Presentation.TestAttributes;
using Microsoft.ManagementConsole;

namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs
{
    /// <summary>
    /// This is the base class for any UI that is to be displayed as a modal dialog from an MMC snap-in.
    /// If you don't derive from this, your UI's parent will be the main console HWND, which when centered,
    /// you'll sometimes see it in odd places if they're using multiple monitors.  It also doesn't appear
    /// in the taskbar when using Windows 7.
    /// In addition, if you just create a WindowsForm, you'll end up with two HWND's.  One that you don't
    /// get to see that is a unmanaged parent of your window, and yours which causes you to only be able
    /// to resize one side.
    /// </summary>
    [UITestsIgnoreClass(IgnoreCategory.TabOrder)]
    [UITestsIgnoreClass(IgnoreCategory.AcceptButton)]
    [UITestsIgnoreClass(IgnoreCategory.CloseButton)]
    public class MMCDialogFormBase : Form, IMmcDialogView
    {
        /// <summary>
        /// Index passed to GetWindowLong to read the parent window handle.
        /// </summary>
        private const int GwlHwndParent = -8;

        /// <summary>
        /// variable to hold the WPF window (if one exists) so that it always has the same parent as the WinForm above
        /// </summary>
        private Window wpfWindow;

        /// <summary>
        /// Constructor.
        /// </summary>
        protected MMCDialogFormBase()
        {
            InitializeComponent();

            // The form exists to host the WPF window; OnLoad shows that window and then closes
            // this form.
            Load += OnLoad;
        }

        /// <summary>
        /// Gets or sets a WPF window if one is the backing UI for this form.
        /// </summary>
        public Window WpfWindow
        {
            get { return wpfWindow; }
            set
            {
                // Reassigning the same window is a no-op, and the previous window is unhooked, so
                // this setter attaches the activation handler at most once per window.
                if (Equals(wpfWindow, value))
                {
                    return;
                }

                if (wpfWindow != null)
                {
                    wpfWindow.Activated -= OnWpfWindowActivated;
                }

                wpfWindow = value;
                
                if(wpfWindow != null)
                    {
                    wpfWindow.Activated += OnWpfWindowActivated;
                }
            }
        }

        /// <summary>
        /// Called when this window is loaded; shows the WPF window (if any) as a modal dialog and closes this form afterwards.
        /// </summary>
        /// <param name="sender">the form</param>
        /// <param name="eventArgs">The event data.</param>
        protected virtual void OnLoad(object sender, EventArgs eventArgs)
        {
            // A form without a WPF window loads and stays open as an ordinary form.
            if (wpfWindow == null)
            {
                return;
            }
            
            // set the windows parent to the MMC window
            var parent = DialogHelper.GetWindowLong(new HandleRef(this, Handle), GwlHwndParent);
            // With GwlHwndParent, GetWindowLong on this form returns its parent handle. That
            // handle becomes the Win32 owner of the WPF window, so both share the same owner.
            var interopHelper = new WindowInteropHelper(wpfWindow);
            interopHelper.Owner = parent;
            
            // A null or empty title from GetWpfWindowTitle keeps the title the WPF window already
            // has.
            var title = GetWpfWindowTitle();
            if (!string.IsNullOrEmpty(title))
            {
                WpfWindow.Title = title;
            }
            
            // When a dialog of this type is already open modally, its WPF window becomes the WPF
            // owner. The new window then stays above that dialog.
            var grandParent = ScopeNodeBase.GrandparentModalWindow as MMCDialogFormBase;
            Window grandParentPane = grandParent != null ? grandParent.WpfWindow : null;
            if (grandParentPane != null)
            {
                WpfWindow.Owner = grandParentPane;
            }

            // ShowDialog blocks until the WPF window closes. The host form then closes itself, so
            // both end together.
            wpfWindow.ShowDialog();
            Close();
        }

        /// <summary>
        /// When overridden by the derived class, returns a non-null title for its WPF window.
        /// </summary>
        /// <returns>The title of the WPF window.</returns>
        protected virtual string GetWpfWindowTitle()
        {
            return string.Empty;
        }

        /// <summary>
        /// Make sure the position of the WPF Window is visible; this can sometimes happen when widows
        /// has apps on multiple monitors.
        /// </summary>
        private void OnWpfWindowActivated(object sender, EventArgs e)
        {
            // A negative Left or Top is moved to 0, including a position on a monitor left of or
            // above the primary; for example, Left -1200 becomes 0. Manual startup keeps WPF from
            // recomputing the position.
            if (wpfWindow.Left < 0)
            {
                wpfWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                wpfWindow.Left = 0;
            }
            if (wpfWindow.Top < 0)
            {
                wpfWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                wpfWindow.Top = 0;
            }
        }

        /// <summary>
        /// Set the initial position of this window to top left of given one with an offset.
        /// </summary>
        /// <param name="parent">The dialog to position relative to.</param>
        public void SetStartPositionRelativeTo(MMCDialogFormBase parent)
        {
            // Both this form and parent must have a WpfWindow. Offsets are in WPF
            // device-independent units: a parent at (100, 50) places this window at (130, 80).
            WpfWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            WpfWindow.Left = parent.WpfWindow.Left + 30;
            WpfWindow.Top = parent.WpfWindow.Top + 30;
        }

        /// <summary>
        /// returns this form, for purposes of IMmcDialogView
        /// </summary>
        public System.Windows.Forms.Form Window {
            get { return this; }
        }

        /// <summary>
        /// Changes the title of the WPF window.
        /// </summary>
        public string FormCaption
        {
            get
            {
                if (WpfWindow != null)
                {
                    return WpfWindow.Title;
                }
                return String.Empty;
            }
            set
            {
                if (WpfWindow != null)
                {
                    WpfWindow.Title = value;
                }
            }
        }

        /// <summary>
        /// Clean up after yourself.
        /// </summary>
        /// <param name="disposing">True when called from Dispose.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region IMmcDialogView

        DialogResult IMmcDialogView.DialogResult
        {
            get { return DialogResult; }
            set { DialogResult = value; }
        }

        void IMmcDialogView.Close()
        {
            this.Close();
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            BackColor = System.Drawing.Color.White;
            ClientSize = new System.Drawing.Size(44, 22);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "MMCDialogFormBase";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "MMCDialogFormBase";

            ResumeLayout(false);
        }

        /// <summary>
        /// Declaring the container member variable
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion
    }
}
