using System.Windows;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.WindowManager
{
    /// <summary>
    /// Brings a setup window to the front and gives it the keyboard focus.
    /// </summary>
    public static class WindowManager
    {
        public static void FocusWindow(Window window)
        {
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }

            // Toggling Topmost lifts the window above others even when another process has the
            // foreground.
            window.Topmost = true;
            window.Topmost = false;
            window.Activate();
            window.Focus();
        }
    }
}
