/*
 * Wraps one STA validation status so the resolver list can show it and the user can override its
 * URL and choose whose authority ID is used. A non-empty EditedUrl takes precedence over the
 * status's URL in UpdatedUrl, GetEditedStatus and GetEditedSta, and the configuration ID is used
 * when present, else the detected one. MergeModels carries an edit and an ID choice over to a
 * fresh status. StatusType folds validity, ID presence and the result code into one result.
 */
using System;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;
using Obrotro.Console.CommonControls;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig
{
    public class ImportedStaValidationViewModel : ViewModelBase
    {
        private StaValidationStatus staStatus;
        private string editedUrl;
        private string existingEdit;
        private bool configProvidedStaID;

        public ImportedStaValidationViewModel(StaValidationStatus staStatus)
        {
            this.staStatus = staStatus;
            EditedUrl = "";
            ExistingEdit = "";
            // When the configuration supplied no ID, the setter also turns a null configuration ID
            // into an empty string.
            ConfigProvidedStaId = !String.IsNullOrEmpty(staStatus.ConfigurationStaAuthorityId);
        }

        public string ProvidedStaUrl
        {
            get { return staStatus.StaUrl; }
            set {
                if (value != staStatus.StaUrl)
                {
                    staStatus.StaUrl = value;
                }
            }
        }

        public string ConfigurationStaAuthorityId { 
            get 
            {
                if (String.IsNullOrEmpty(staStatus.ConfigurationStaAuthorityId))
                {
                    return staStatus.DetectedStaAuthorityId;
                }
                else
                {
                    return staStatus.ConfigurationStaAuthorityId;
                }
            }
        }

        public bool IsValid
        {
            get { return staStatus.IsValid; }
        }

        public ImportedStaValidationViewModel MergeModels(StaValidationStatus statusToMerge)
        {
            ImportedStaValidationViewModel newViewModel =
                new ImportedStaValidationViewModel(statusToMerge);

            // The edit carries over when the new status's URL equals this edit. The new model gets
            // back the original provided URL and then re-applies the edit, so the two stay
            // distinct; ExistingEdit records the edit.
            if (statusToMerge.StaUrl.Equals(EditedUrl))
            {
                newViewModel.ProvidedStaUrl = this.ProvidedStaUrl;
                newViewModel.EditedUrl = this.EditedUrl;
                newViewModel.ExistingEdit = this.EditedUrl;
            }

            // If this model had no configuration ID and the new configuration ID equals what was
            // detected before, setting false on the new model clears that ID, so it keeps falling
            // back to the detected value.
            if (!this.ConfigProvidedStaId && statusToMerge.ConfigurationStaAuthorityId.Equals(staStatus.DetectedStaAuthorityId))
            {
                newViewModel.ConfigProvidedStaId = this.ConfigProvidedStaId;
            }

            return newViewModel;
        }

        public StaValidationStatus GetEditedStatus()
        {
            StaValidationStatus newStaStatus = staStatus;

            // An empty edit keeps the status's own URL; a non-empty edit becomes the returned
            // status's URL.
            if (!string.IsNullOrEmpty(this.EditedUrl))
            {
                newStaStatus.StaUrl = this.EditedUrl;
            }

            return newStaStatus;
        }

        public StaValidationResult StatusType
        {
            get
            {
                // This checks the raw configuration ID, not the fallback property, so a valid STA
                // whose ID came only from detection reports MissingID.
                bool isIdBlank = String.IsNullOrEmpty(staStatus.ConfigurationStaAuthorityId);
                if (IsValid)
                {
                    if (isIdBlank)
                    {
                        return StaValidationResult.MissingID;
                    }
                    else
                    {
                        return StaValidationResult.Success;
                    }
                }
                else
                {
                    // Invalid results are split by message prefix: a name-resolution failure text
                    // gives ResolveError, and any other text gives Mismatch.
                    if (staStatus.ResultCode.StartsWith("The remote name could not be resolved: "))
                    {
                        return StaValidationResult.ResolveError;
                    }
                    else
                    {
                        return StaValidationResult.Mismatch;
                    }
                }
            }
        }

        public string StatusToolTip
        {
            get
            {
                // Reading the tooltip also raises a change notification for StatusType, so
                // bindings on the status refresh whenever the tooltip is read.
                OnPropertyChanged(() => StatusType);
                switch (StatusType)
                {
                    case StaValidationResult.Mismatch:
                        return Resources.STAResolver_Mismatch_Error_Code_Status;
                    case StaValidationResult.ResolveError:
                        return Resources.STAResolver_Resolve_Error_Code_Status;
                    case StaValidationResult.MissingID:
                        return Resources.STAResolver_MissingID_Warning_Status;
                    case StaValidationResult.Success:
                    default:
                        return Resources.STAResolver_OK_Code_Status;
                }
            }
        }

        public Sta GetEditedSta()
        {
            Sta newSta = new Sta()
                {
                    Url = staStatus.StaUrl,
                    Id = ConfigurationStaAuthorityId
                };

            if (!string.IsNullOrEmpty(this.EditedUrl))
            {
                newSta.Url = this.EditedUrl;
            }

            return newSta;
        }

        public string UpdatedUrl
        {
            get
            {
                if (string.IsNullOrEmpty(EditedUrl))
                {
                    return ProvidedStaUrl;
                }

                return EditedUrl;
            }
        }

        public string EditedUrl
        {
            get { return editedUrl; }
            set
            {
                if (editedUrl != value)
                {
                    // Entering the provided URL again stores an empty string, which means no edit.
                    // The value must not be null, because Equals is called on it.
                    editedUrl = value.Equals(ProvidedStaUrl) ? "" : value;
                    OnPropertyChanged(() => EditedUrl);
                }
            }
        }

        public string ExistingEdit
        {
            get { return existingEdit; }
            set { existingEdit = value; }
        }

        public bool ConfigProvidedStaId
        {
            get { return configProvidedStaID; }
            set
            {
                configProvidedStaID = value;
                // Clearing the flag empties the configuration ID in the status.
                // ConfigurationStaAuthorityId then returns the detected value, and a valid status
                // reports MissingID.
                if (!configProvidedStaID)
                {
                    staStatus.ConfigurationStaAuthorityId = "";
                }
            }
        }
    }
}
