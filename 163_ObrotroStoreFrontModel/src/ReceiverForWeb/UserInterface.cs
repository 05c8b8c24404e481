using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    /// <summary>
    /// Identifies the settings for the user interface of Receiver in the launch chain.
    /// </summary>
    public class UserInterface : IConfigObject
    {
        /// <summary>
        /// If this option is set to 'On' then the user interface will automatically launch 
        /// the first desktop resource a user has available. This option is 'Off' by default
        /// </summary>
        public bool AutoLaunchDesktop { get; set; }

        /// <summary>
        /// The time after receiving a click when we will consider it to be a 'single click'
        /// </summary>
        public int MultiClickTimeout { get; set; }

        /// <summary>
        /// If 'On' the categories view in the user interface should be rendered collapsed rather than expanded.
        /// This option is 'Off' by default.
        /// </summary>
        public bool CategoryViewCollapsed { get; set; }

        /// <summary>
        /// If this option is set to 'False' then apps with no category will be shown alone at the top of
        /// the apps view in the user interface rather than being shown with the 'Uncategorized' category. 
        /// This option is 'True' by default.
        /// </summary>
        public bool MoveAppToUncategorized { get; set; }

        /// <summary>
        /// Identifies the flyout options available inside a folder in an app view
        /// </summary>
        public bool EnableAppsFolderView { get; set; }

        /// <summary>
        /// Identifies the settings for the Receiver representation.
        /// </summary>
        public WorkspaceControl WorkspaceControl { get; set; }
        /// <summary>
        /// Settings for the Receiver itself; created in the constructor and cloned with the rest.
        /// </summary>
        public ReceiverConfiguration ReceiverConfiguration { get; set; }

        /// <summary>
        /// Identifies the client (Receiver) settings for the application shortcuts services.
        /// </summary>
        public AppShortcutsClient AppShortcuts { get; set; }

        /// <summary>
        /// Identifies the default view to display app or desktop or both
        /// </summary>
        public UIViews UIViews { get; set; }

        /// <summary>
        /// Creates every child object so Clone can dereference them without a null check.
        /// </summary>
        public UserInterface()
        {
            this.WorkspaceControl = new WorkspaceControl();
            this.AppShortcuts = new AppShortcutsClient();
            this.ReceiverConfiguration = new ReceiverConfiguration();
            this.UIViews = new UIViews();
        }

        /// <summary>
        /// Copies the flags and the click timeout, and clones each child settings object.
        /// </summary>
        public UserInterface Clone()
        {
            return new UserInterface
                       {
                           AutoLaunchDesktop = AutoLaunchDesktop,
                           EnableAppsFolderView = EnableAppsFolderView,
                           MultiClickTimeout = MultiClickTimeout,
                           CategoryViewCollapsed = CategoryViewCollapsed,
                           MoveAppToUncategorized = MoveAppToUncategorized,
                           WorkspaceControl = this.WorkspaceControl.Clone(),
                           ReceiverConfiguration = this.ReceiverConfiguration.Clone(),
                           AppShortcuts = AppShortcuts.Clone(),
                           UIViews = UIViews.Clone()
                       };
        }
    }
}
