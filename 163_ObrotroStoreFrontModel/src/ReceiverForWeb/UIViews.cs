/*
 * Records whether the apps and desktops views are shown and which view is the default. Clone
 * copies both flags and the DefaultUIView value into a new instance.
 */
using Obrotro.StoreFrontConfiguration.Model;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    public class UIViews : FormattedConfigObject
    {
        public bool ShowAppsView { get; set; }
        public bool ShowDesktopsView { get; set; }
        public DefaultUIView DefaultView { get; set; }

        public UIViews Clone()
        {
            return new UIViews()
            {
                DefaultView = DefaultView,
                ShowAppsView = ShowAppsView,
                ShowDesktopsView = ShowDesktopsView
            };
        }
    }
}
