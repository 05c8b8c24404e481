using System;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    /// <summary>
    /// Turns a site's shown views and default view into the console's view options.
    /// </summary>
    public static class UiViewsHelper
    {
        public static ViewOption ToViewOptions(bool showApps, bool showDesktops)
        {
            if (showApps && !showDesktops)
            {
                return ViewOption.Apps;
            }
            return showDesktops && !showApps ? ViewOption.Desktops : ViewOption.All;
        }

        public static DefaultView ToDefaultView(string defaultView)
        {
            DefaultView view;
            return Enum.TryParse(defaultView, true, out view) ? view : DefaultView.Auto;
        }
    }
}
