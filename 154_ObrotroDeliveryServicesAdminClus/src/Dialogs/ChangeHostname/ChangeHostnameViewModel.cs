namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Dialogs.ChangeHostname
{
    using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Properties;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
    using Obrotro.DeliveryServices.Admin.Presentation.Model;
    using Obrotro.DeliveryServices.Admin.Utils.IIS;

    /// <summary>
    /// Edits the server group's base address; OK accepts only a valid address without a path, which the
    /// node then writes (IClusterConfigurationBL.UpdateHostBaseUrl).
    /// </summary>
    public class ChangeHostnameViewModel : DialogViewModelBase
    {
        private string serverAddress;

        public ChangeHostnameViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            this.Description = Resources.ChangeHostnameDialog_Description;
        }

        public string SuggestedAddress { get; set; }

        public string ServerAddress
        {
            get { return this.serverAddress; }
            set { this.serverAddress = value; this.InvokePropertyChanged("ServerAddress"); }
        }

        public IISSite SelectedIISSite { get; set; }

        protected override void ValidateInternal()
        {
            var validator = new UrlValidator { ForceEmptyPath = true, InitialUrl = this.SuggestedAddress };
            this.IsValid = validator.Validate(this.ServerAddress) == UrlValidationResult.Valid;
            this.InvalidReason = this.IsValid ? null : Resources.ChangeHostnameDialog_InvalidUrlError;
        }

        protected override void SaveChangesInternal()
        {
        }
    }
}
