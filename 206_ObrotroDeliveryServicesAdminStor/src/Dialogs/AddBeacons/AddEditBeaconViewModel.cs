/*
 * Holds the beacon dialog's state as one address string, trimmed on each set. Setting Beacon fills
 * that string, and saving turns it back into a new BeaconDTO. Validation passes the address to a
 * UrlValidator, along with OriginalBeaconAddress as InitialUrl and UrlList as InvalidUrls. It then
 * copies the result into IsValid and InvalidReason. A caller must fill UrlList and
 * OriginalBeaconAddress before validation runs for the validator to see them.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.AddBeacons
{
    using System;
    using System.Collections.Generic;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
    using Obrotro.DeliveryServices.Admin.Presentation.Model;
    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.Admin.Stores.Properties;
    using Microsoft.Practices.Composite;
    using Obrotro.DeliveryServices.Admin.Wing.Common;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    public class AddEditBeaconViewModel : DialogViewModelBase
    {

        public AddEditBeaconViewModel()
            : base(IoC.Resolve<IMessageBoxProvider>())
        {
            UrlList = new List<string>();
        }

        private string beaconAddress;

        private string originalBeaconAddress;

        private BeaconDTO beacon;

        public BeaconDTO Beacon
        {
            get { return beacon; }
            set
            {
                beacon = value;
                // A null beacon sets the address to an empty string, not null.
                BeaconAddress = (beacon != null) ? (beacon.Address) : string.Empty;
                InvokePropertyChanged("Beacon");
            }
        }

        public string OriginalBeaconAddress
        {
            get { return originalBeaconAddress; }
            set
            {
                originalBeaconAddress = value != null ? value.Trim() : null;
            }
        }

        public string BeaconAddress
        {
            get { return beaconAddress; }
            set
            {
                // The check compares the untrimmed value. If the field holds "a" and " a " is set,
                // "a" is stored again and the change event still fires.
                if (beaconAddress != value)
                {
                    beaconAddress = value != null ? value.Trim() : null;
                    InvokePropertyChanged("BeaconAddress");
                }
            }
        }

        public List<string> UrlList { get; set; }

        public string HelpText { get; set; }

        protected override void SaveChangesInternal()
        {
            // The Beacon setter then copies this same address back into BeaconAddress.
            Beacon = new BeaconDTO { Address = BeaconAddress };
            Logger.TraceInfo("Beacon Address: {0}", Beacon.Address);
        }

        protected override void ValidateInternal()
        {
            base.ValidateInternal();

            var urlValidator = new UrlValidator
            {
                InitialUrl = OriginalBeaconAddress,
                InvalidUrls = UrlList
            };

            UrlValidationResult validationResult = urlValidator.Validate(BeaconAddress);
            // Only the Valid result counts as valid. Any other result sets IsValid to false and
            // passes its reason along.
            IsValid = (validationResult == UrlValidationResult.Valid);
            InvalidReason = validationResult.InvalidReason;
        }
    }
}
