/*
 * Translates the UI views element of the configuration file to and from the UIViews model. The
 * element stores two visibility flags and a lower-case default view name, while the model holds
 * DefaultView as a DefaultUIView enum. Set turns the enum into text by lower-casing its name, and
 * Get parses that text back into the enum.
 */
using System;
using System.Configuration;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    public class UiViews : ConfigurationElement, IConfigManagement
    {
        private const string ShowDesktopsViewAttribute = "showDesktopsView";
        private const string ShowAppsViewAttribute = "showAppsView";
        private const string DefaultViewAttribute = "defaultView";
        /// <summary>
        /// Public names for the text values of defaultView; AUTO_VIEW is also the attribute's
        /// declared default.
        /// </summary>
        public const string DESKTOPS_VIEW = "desktops";
        public const string APPS_VIEW = "apps";
        public const string AUTO_VIEW = "auto";

        [ConfigurationProperty(ShowDesktopsViewAttribute, IsRequired = true, IsKey = false, DefaultValue = true)]
        public bool ShowDesktopsView
        {
            get { return (bool)this[ShowDesktopsViewAttribute]; }
            set { this[ShowDesktopsViewAttribute] = value; }
        }

        [ConfigurationProperty(ShowAppsViewAttribute, IsRequired = true, IsKey = false, DefaultValue = true)]
        public bool ShowAppsView
        {
            get { return (bool)this[ShowAppsViewAttribute]; }
            set { this[ShowAppsViewAttribute] = value; }
        }

        [ConfigurationProperty(DefaultViewAttribute, IsRequired = true, IsKey = false, DefaultValue = AUTO_VIEW)]
        public string DefaultView
        {
            get { return (string)this[DefaultViewAttribute]; }
            set { this[DefaultViewAttribute] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null) throw new ArgumentNullException("configurationObject");
            var uiViewsConfiguration = configurationObject as UIViews;
            if (uiViewsConfiguration == null) throw new NullReferenceException("UIViews");
            this.ShowAppsView = uiViewsConfiguration.ShowAppsView;
            this.ShowDesktopsView = uiViewsConfiguration.ShowDesktopsView;
            // The enum name is lower-cased with the current culture, so a member that prints as
            // "Desktops" is stored as "desktops", which matches DESKTOPS_VIEW.
            this.DefaultView = uiViewsConfiguration.DefaultView.ToString().ToLower();
        }

        public IConfigObject Get()
        {
            return new UIViews()
                   {
                       ShowDesktopsView = ShowDesktopsView,
                       ShowAppsView = ShowAppsView,
                       DefaultView = EnumParser<DefaultUIView>.Parse(this.DefaultView, default(DefaultUIView))
                   };
        }
    }
}
