/*
 * Maps the userInterface configuration element to the ReceiverForWeb UserInterface model. Five
 * scalar settings are attributes, and WorkspaceControl, ReceiverConfiguration, UiViews and
 * AppShortcuts are nested elements with their own Set and Get. Set copies the scalars, then passes
 * each nested model part to the matching child. Get collects each child's model through its Get
 * and casts it to the model type. Unqualified names here resolve to this namespace's configuration
 * elements, so model types are written in full.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFront.Model.ReceiverForWeb;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    public class UserInterface : ConfigurationElement, IConfigManagement
    {
        public const string FRAME_OPTIONS_ALLOW = "allow";
        public const string FRAME_OPTIONS_SAMEORIGIN = "sameorigin";
        public const string FRAME_OPTIONS_DENY = "deny";

        /// <summary>
        /// Names that end in Attribute are XML attributes of this element, while names that end in
        /// Element name nested child elements.
        /// </summary>
        private const string AutoLaunchDesktopAttribute = "autoLaunchDesktop";
        private const string MultiClickTimeoutAttribute = "multiClickTimeout";
        private const string EnableAppsFolderViewAttribute = "enableAppsFolderView";

        private const string CategoryViewCollapsedAttribute = "categoryViewCollapsed";
        private const string MoveAppToUncategorizedAttribute = "moveAppToUncategorized";

        private const string WorkspaceControlElement = "workspaceControl";
        private const string ReceiverConfigurationElement = "receiverConfiguration";
        private const string UiViewsElement = "uiViews";
        private const string AppShortcutsElement = "appShortcuts";


        [ConfigurationProperty(AutoLaunchDesktopAttribute, IsRequired = true, IsKey = false)]
        public bool AutoLaunchDesktop
        {
            get { return (bool) this[AutoLaunchDesktopAttribute]; }
            set { this[AutoLaunchDesktopAttribute] = value; }
        }

        /// <summary>
        /// Stored as an int with no range check and no DefaultValue; any value from the model,
        /// including zero or a negative number, is kept as it is.
        /// </summary>
        [ConfigurationProperty(MultiClickTimeoutAttribute, IsRequired = true, IsKey = false)]
        public int MultiClickTimeout
        {
            get { return (int) this[MultiClickTimeoutAttribute]; }
            set { this[MultiClickTimeoutAttribute] = value; }
        }


        [ConfigurationProperty(EnableAppsFolderViewAttribute, IsRequired = true, IsKey = false)]
        public bool EnableAppsFolderView
        {
            get { return (bool) this[EnableAppsFolderViewAttribute]; }
            set { this[EnableAppsFolderViewAttribute] = value; }
        }

        /// <summary>
        /// CategoryViewCollapsed and MoveAppToUncategorized are the only optional scalars here, and
        /// neither declares a DefaultValue.
        /// </summary>
        [ConfigurationProperty(CategoryViewCollapsedAttribute, IsRequired = false, IsKey = false)]
        public bool CategoryViewCollapsed
        {
            get { return (bool) this[CategoryViewCollapsedAttribute]; }
            set { this[CategoryViewCollapsedAttribute] = value; }
        }


        [ConfigurationProperty(MoveAppToUncategorizedAttribute, IsRequired = false, IsKey = false)]
        public bool MoveAppToUncategorized
        {
            get { return (bool) this[MoveAppToUncategorizedAttribute]; }
            set { this[MoveAppToUncategorizedAttribute] = value; }
        }


        [ConfigurationProperty(WorkspaceControlElement, IsRequired = true, IsKey = false)]
        public WorkspaceControl WorkspaceControl
        {
            get { return (WorkspaceControl) this[WorkspaceControlElement]; }
            set { this[WorkspaceControlElement] = value; }
        }

        /// <summary>
        /// ReceiverConfiguration here is the configuration element of this namespace, not the model
        /// type of the same name.
        /// </summary>
        [ConfigurationProperty(ReceiverConfigurationElement, IsRequired = true, IsKey = false)]
        public ReceiverConfiguration ReceiverConfiguration
        {
            get { return (ReceiverConfiguration) this[ReceiverConfigurationElement]; }
            set { this[ReceiverConfigurationElement] = value; }
        }

        [ConfigurationProperty(UiViewsElement, IsRequired = true, IsKey = false)]
        public UiViews UiViews
        {
            get { return (UiViews) this[UiViewsElement]; }
            set { this[UiViewsElement] = value; }
        }

        [ConfigurationProperty(AppShortcutsElement, IsRequired = true, IsKey = false)]
        public AppShortcuts AppShortcuts
        {
            get { return (AppShortcuts) this[AppShortcutsElement]; }
            set { this[AppShortcutsElement] = value; }
        }


        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // A non-null argument of a different type makes the cast yield null and is reported as
            // NullReferenceException.
            var userInterface = configurationObject as Obrotro.StoreFront.Model.ReceiverForWeb.UserInterface;
            if (userInterface == null)
            {
                throw new NullReferenceException("UserInterface");
            }

            // The scalars are written before any child, so if a later child Set throws, for
            // example on a null userInterface.UIViews, the scalars and the earlier children keep
            // their new values.
            this.AutoLaunchDesktop = userInterface.AutoLaunchDesktop;
            this.MultiClickTimeout = userInterface.MultiClickTimeout;
            this.EnableAppsFolderView = userInterface.EnableAppsFolderView;
            this.CategoryViewCollapsed = userInterface.CategoryViewCollapsed;
            this.MoveAppToUncategorized = userInterface.MoveAppToUncategorized;
            

            this.ReceiverConfiguration.Set(userInterface.ReceiverConfiguration);
            // The model property is spelled UIViews, while the configuration child is UiViews.
            this.UiViews.Set(userInterface.UIViews);
            this.WorkspaceControl.Set(userInterface.WorkspaceControl);
            this.AppShortcuts.Set(userInterface.AppShortcuts);
        }

        
        public IConfigObject Get()
        {
            // The AppShortcuts child's Get result is cast to AppShortcutsClient, and every other
            // child's result is cast to the model type of the same name; a mismatch throws
            // InvalidCastException.
            var userInterface = new Obrotro.StoreFront.Model.ReceiverForWeb.UserInterface
                {
                    EnableAppsFolderView = this.EnableAppsFolderView,
                    CategoryViewCollapsed = this.CategoryViewCollapsed,
                    MoveAppToUncategorized = this.MoveAppToUncategorized,
                    AutoLaunchDesktop = this.AutoLaunchDesktop,
                    MultiClickTimeout = this.MultiClickTimeout,
                    WorkspaceControl = (Obrotro.StoreFront.Model.ReceiverForWeb.WorkspaceControl) this.WorkspaceControl.Get(),
                    UIViews = (Obrotro.StoreFront.Model.ReceiverForWeb.UIViews) this.UiViews.Get(),
                    AppShortcuts = (Obrotro.StoreFront.Model.ReceiverForWeb.AppShortcutsClient) this.AppShortcuts.Get(),
                    ReceiverConfiguration =
                        (Obrotro.StoreFront.Model.ReceiverForWeb.ReceiverConfiguration) this.ReceiverConfiguration.Get()
                };

            return userInterface;
        }

    }
}
