namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ClientInterfaceSettings
{
    using Obrotro.DeliveryServices.Admin.Stores.Properties;
    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

    /// <summary>
    /// This class represents the Default Client View.
    /// </summary>
    public class DefaultClientView
    {
        #region Private Fields

        private DefaultView defaultView;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultClientView"/> class.
        /// </summary>
        /// <param name="view">View.</param>
        public DefaultClientView(DefaultView view)
        {
            this.DescriptionText = string.Empty;
            this.DefaultView = view;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the default view.
        /// </summary>
        public DefaultView DefaultView
        {
            get
            {
                return this.defaultView;
            }

            set
            {
                this.defaultView = value;
                // Every time the value is set, the display text is refreshed from it, and the
                // description only for Auto.
                this.SetViewDetails();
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
        /// This function is used to Set the view details based on the default view.
        /// </summary>
        private void SetViewDetails()
        {
            switch (this.DefaultView)
            {
                // Apps and Desktops set only the display text, so the description keeps its
                // earlier value.
                case DefaultView.Apps:
                    this.DisplayText = Resources.ClientInterfaceSettings_DefaultView_DisplayText_Application;
                    break;

                case DefaultView.Desktops:
                    this.DisplayText = Resources.ClientInterfaceSettings_DefaultView_DisplayText_Desktops;
                    break;

                case DefaultView.Auto:
                    this.DisplayText = Resources.ClientInterfaceSettings_DefaultView_DisplayText_Auto;
                    this.DescriptionText = Resources.ClientInterfaceSettings_DefaultView_DescriptionText_Auto;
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
            // This is the text the combo box shows for each item.
            return this.DisplayText;
        }

        #endregion
    }
}
