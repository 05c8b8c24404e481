/*
 * Lets a WPF dialog run as a modal dialog inside a Microsoft Management Console snap-in by
 * wrapping it in a hidden Windows Forms form. MMCDialogHost builds the hosted user control, gives
 * it itself as the view, places it in a new WPF Window and hands that window back to the control.
 * It registers itself with ScopeNodeBase as a modal window until its OnLoad runs. SafeShowDialog
 * picks the owner in this order: ScopeNodeBase's grandparent modal window, then the console of an
 * MMC ScopeNode or FormView, then a plain IWin32Window, else no owner. DialogHelper reads window
 * data through the 32- or 64-bit user32 entry point.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Obrotro.Console.CommonControls;
using Obrotro.Console.CommonControls.DazzleResources;
using Obrotro.DeliveryServices.Admin.Presentation.WPFUtils;
using Obrotro.DeliveryServices.Admin.Utils;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using ScopeNode = Microsoft.ManagementConsole.ScopeNode;

namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs
{
    /// <summary>
    /// Base for dialog content; its ViewModel must be set before SetView or SetWindow run, because
    /// both dereference it without a null check.
    /// </summary>
    public class MMCOkCancelDialog<TViewModel> : System.Windows.Controls.UserControl where TViewModel : DialogViewModelBase
    {
        protected MMCOkCancelDialog()
        {
            // Loaded can fire before SetWindow, so the handler checks for a window first.
            Loaded += OnMMCOkCancelDialogLoaded;
        }
        public void InitializeViewModel() 
        { 
            // The view model comes from the IoC container and is stored as the DataContext through
            // the ViewModel setter.
            ViewModel = IoC.Resolve<TViewModel>();
            ViewModel.Dispatcher = Dispatcher;
            // On a validation error, focus moves back to the first focusable, visible element of
            // this control.
            ViewModel.ValidationError += OnValidationError;
        }

        private void OnValidationError()
        {
            var firstFocusableElement = VisualTreeUtils.FindFirstFocusableAndVisibleElement(this);
            ObrotroFocusManager.Focus(firstFocusableElement);
        }

        public TViewModel ViewModel
        {
            // The view model lives only in DataContext, so assigning DataContext elsewhere
            // replaces it.
            get { return (TViewModel)DataContext; }
            set { DataContext = value; }
        }

        public void SetWindow(Window window)
        {
            ViewModel.Window = window;
            // Initial focus is set once the window has rendered its content, when the visual tree
            // can be searched.
            ViewModel.Window.ContentRendered += WindowContentRendered;
        }

        private void WindowContentRendered(object sender, EventArgs e)
        {
            SetFocusToFirstFocusableControlOnDialog();
        }
        
        public void SetView(IMmcDialogView parent)
        {
            ViewModel.View = parent;
        }

        void OnMMCOkCancelDialogLoaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null || ViewModel.Window == null)
            {
                return;
            }

            HideWindowControlButtons(ViewModel.Window);
        }

        private void HideWindowControlButtons(Window window)
        {
            var nativeHost = Obrotro.Console.CommonControls.NativeWindow.GetWindowFromWpf(window);
            // Turning off SysMenu removes the window's system menu and its caption buttons.
            nativeHost.SysMenu = false;
        }
        
        private void SetFocusToFirstFocusableControlOnDialog()
        {
            var firstFocusableElement = VisualTreeUtils.FindFirstFocusableAndVisibleElement(ViewModel.Window);
            // Focus is left unchanged when the window has no focusable, visible element.
            if ( firstFocusableElement == null)
            {
                return;
            }
            ObrotroFocusManager.Focus(firstFocusableElement);
        }
    }

    /// <summary>
    /// This class hosts MMCOkCancelDialog, it must be encapsulated so that dialogs can function in an MMC-based app
    /// </summary>
    public class MMCDialogHost<THostedControl, TViewModel>: MMCDialogFormBase
        where THostedControl : MMCOkCancelDialog<TViewModel>, new()
        where TViewModel : DialogViewModelBase
    {
        /// <summary>
        /// Created in the constructor through the new() constraint; all view model access in the
        /// host goes through it.
        /// </summary>
        private readonly THostedControl hostedElement;
        private System.ComponentModel.IContainer components;

        public MMCDialogHost()
        {
            InitializeComponent();

            this.hostedElement = new THostedControl();
            // SetView runs first so the view model knows its host before the window exists.
            this.hostedElement.SetView(this);

            WpfWindow = new Window{Content = this.hostedElement,
                SizeToContent = SizeToContent.WidthAndHeight, 
                ShowInTaskbar = false,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner};

            this.hostedElement.SetWindow(WpfWindow);

            // Registered as a modal window until OnLoad, where it is removed again.
            ScopeNodeBase.AddModalWindow(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The view model is disposed with the host only if it implements IDisposable.
                if (this.ViewModel is IDisposable)
                {
                    ((IDisposable)this.ViewModel).Dispose();
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        protected override void OnLoad(object sender, EventArgs eventArgs)
        {
            base.OnLoad(sender, eventArgs);
            // Undoes the AddModalWindow call made in the constructor.
            ScopeNodeBase.RemoveModalWindow(this);
        }

        protected override string GetWpfWindowTitle()
        {
            return this.hostedElement.ViewModel.WindowTitle;
        }

        public TViewModel ViewModel
        {
            get { return this.hostedElement.ViewModel; } 
        }

        public DialogResult ShowDialog()
        {
            return SafeShowDialog(null);
        }

        /// <summary>
        /// Hides Form.ShowDialog(IWin32Window) so every overload goes through SafeShowDialog.
        /// </summary>
        public new DialogResult ShowDialog(IWin32Window owner)
        {
            return SafeShowDialog(owner);
        }

        public DialogResult ShowDialog(object mmcOwner)
        {
            return SafeShowDialog(mmcOwner);
        }

        private DialogResult SafeShowDialog(object parameter)
        {
            // A grandparent modal window takes precedence over any owner passed in.
            var modalForm = ScopeNodeBase.GrandparentModalWindow;
            
            if( modalForm != null )
            {
                return base.ShowDialog(modalForm);
            }

            var mmcConsole = ConsoleFromMMCObject(parameter);
            if (mmcConsole != null)
            {
                // The MMC console shows the form itself, so the dialog is modal to the snap-in.
                return mmcConsole.ShowDialog(this);
            }

            var win32Window = parameter as IWin32Window;
            return win32Window == null ? base.ShowDialog() : base.ShowDialog(win32Window);
        }

        private static Microsoft.ManagementConsole.Advanced.Console ConsoleFromMMCObject(object parameter)
        {
            // Null and window owners return null here, so SafeShowDialog falls through to the
            // IWin32Window check.
            if (parameter == null || parameter is IWin32Window)
            {
                return null;
            }

            var scopeNode = parameter as ScopeNode;
            if (scopeNode != null)
            {
                return scopeNode.SnapIn.Console;
            }

            var formView = parameter as FormView;
            return formView != null ? formView.SnapIn.Console : null;
        }

        /// <summary>
        /// The form is borderless, hidden, with empty size and no icon or taskbar entry.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(53, 53);
            this.Name = "MMCDialogHost";
            this.Text = "MMCDialogHost";
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Location = System.Drawing.Point.Empty;
            this.ShowIcon = false;
            this.Size = System.Drawing.Size.Empty;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Visible = false;
            this.ResumeLayout(false);
        }
    }

    internal static class DialogHelper
    {
        /// <summary>
        /// Win32 index that selects a window's owner handle.
        /// </summary>
        public const int GWL_HWNDPARENT = -8;

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowLong", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr GetWindowLong32(HandleRef hWnd, int nIndex);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowLongPtr", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr GetWindowLongPtr64(HandleRef hWnd, int nIndex);

        public static IntPtr GetWindowLong(HandleRef hWnd, int nIndex)
        {
            // A 4-byte IntPtr means a 32-bit process, which calls GetWindowLong; otherwise
            // GetWindowLongPtr is used.
            return IntPtr.Size == 4 ? GetWindowLong32(hWnd, nIndex) : GetWindowLongPtr64(hWnd, nIndex);
        }
    }
}
