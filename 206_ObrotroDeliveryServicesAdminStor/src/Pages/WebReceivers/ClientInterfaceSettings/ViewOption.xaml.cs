namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ClientInterfaceSettings
{
    using Obrotro.DeliveryServices.Admin.Stores.Properties;
    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

    /// <summary>
    /// This class represents the Client View Options.
    /// </summary>
    public class ClientViewOption
    {
        #region Private Fields

        private ViewOption viewOption;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientViewOption"/> class.
        /// </summary>
        /// <param name="view">View.</param>
        public ClientViewOption(ViewOption view)
        {
            this.DescriptionText = string.Empty;
            this.ViewOption = view;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the view option.
        /// </summary>
        public ViewOption ViewOption
        {
            get
            {
                return this.viewOption;
            }

            set
            {
                this.viewOption = value;
                // Every time the value is set, the display and description text are refreshed from
                // it.
                this.SetOptionDetails();
            }
        }

        /// <summary>
        /// Gets the display text.
        /// </summary>
        public string DisplayText { get; private set; }

        /// <summary>
        /// Gets the description text.
        /// </summary>
        public string DescriptionText { get; private set; }

        #endregion

        #region Private Methods

        /// <summary>
        /// This function is used to Set the Option Details based on the view option.
        /// </summary>
        private void SetOptionDetails()
        {
            switch (this.ViewOption)
            {
                case ViewOption.Apps:
                    this.DisplayText = Resources.ClientInterfaceSettings_ViewOption_DisplayText_Applications;
                    this.DescriptionText = Resources.ClientInterfaceSettings_ViewOption_DescriptionText_Applications;
                    break;

                case ViewOption.Desktops:
                    this.DisplayText = Resources.ClientInterfaceSettings_ViewOption_DisplayText_Desktops;
                    this.DescriptionText = Resources.ClientInterfaceSettings_ViewOption_DescriptionText_Desktops;
                    break;

                // For All, only the display text is set, so the description keeps its earlier
                // value, which is empty for a new instance.
                case ViewOption.All:
                    this.DisplayText = Resources.ClientInterfaceSettings_ViewOption_DisplayText_AppsAndDesktops;
                    break;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // The combo box shows this text, because the page binds the items without a display
            // path.
            return this.DisplayText;
        }

        #endregion
    }
}
