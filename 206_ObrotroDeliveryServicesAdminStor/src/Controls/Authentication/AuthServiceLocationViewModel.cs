using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Stores.Properties;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls.Authentication
{
    /// <summary>
    /// Where a store's authentication service lives: a new one named after the store (Configure), or an
    /// existing service that the store shares.
    /// </summary>
    public class AuthServiceLocationViewModel : ServiceLocationViewModel
    {
        public AuthServiceLocationViewModel()
            : base(false)
        {
        }

        public AuthServiceLocationViewModel(AuthenticationSiteSummary sharedAuthSummary)
            : this()
        {
            FriendlyName = sharedAuthSummary.IISSiteDetails.FriendlyName;
            VirtualFolder = sharedAuthSummary.IISSiteDetails.VirtualPath;
        }

        public override string TitleText
        {
            get { return Resources.AuthServiceLocationViewModel_TitleText; }
        }

        public override string DescriptionText
        {
            get { return Resources.AuthServiceLocationViewModel_DescriptionText; }
        }

        protected override string ServiceNameTemplate
        {
            get { return Resources.AuthServiceLocationViewModel_ServiceName_Template; }
        }

        protected override string VirtualFolderTemplate
        {
            get { return Resources.AuthServiceLocationViewModel_VirtualFolder_Template; }
        }
    }
}
