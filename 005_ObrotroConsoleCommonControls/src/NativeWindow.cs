using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Obrotro.Console.CommonControls
{
    /// <summary>
    /// The native (Win32) window behind a WPF window, for the styles WPF doesn't expose, such as
    /// the system menu with its title-bar buttons.
    /// </summary>
    public class NativeWindow
    {
        private const int GwlStyle = -16;
        private const int WsSysMenu = 0x00080000;

        private readonly IntPtr handle;

        private NativeWindow(IntPtr handle)
        {
            this.handle = handle;
        }

        public static NativeWindow GetWindowFromWpf(Window window)
        {
            return new NativeWindow(new WindowInteropHelper(window).EnsureHandle());
        }

        /// <summary>
        /// Whether the window shows its system menu (and with it the title-bar buttons).
        /// </summary>
        public bool SysMenu
        {
            get { return (GetWindowLong(handle, GwlStyle) & WsSysMenu) != 0; }
            set
            {
                int style = GetWindowLong(handle, GwlStyle);
                SetWindowLong(handle, GwlStyle, value ? style | WsSysMenu : style & ~WsSysMenu);
            }
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
    }
}
