/*
 * Adapts the shared service location page to web receivers: it supplies resource-based name and
 * folder templates and texts, hides the Back button, and treats every suggested service name as
 * free.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Stores.Properties;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateWebReceiver.ViewModels
{
    public class WebReceiverServiceLocationViewModel : ServiceLocationViewModel
    {
        public WebReceiverServiceLocationViewModel()
        {
            ShowBack = false;
        }
        protected override string ServiceNameTemplate
        {
            get
            {
                return Resources.WebReceiverServiceLocationViewModel_ServiceName_Template;
            }
        }

        protected override string VirtualFolderTemplate
        {
            get
            {
                return Resources.WebReceiverServiceLocationViewModel_VirtualFolderTemplate;
            }
        }

        public override string TitleText
        {
            get
            {
                return Resources.WebReceiverServiceLocationViewModel_Title_Text;
            }
        }

        public override string DescriptionText
        {
            get
            {
                return Resources.WebReceiverServiceLocationViewModel_Description_Text;
            }
        }

        protected override bool IsServiceNameTaken(string suggestServiceName)
        {
            // Returning false for every name means this check rejects no suggested service name,
            // whatever the input.
            return false;
        }
    }
}
