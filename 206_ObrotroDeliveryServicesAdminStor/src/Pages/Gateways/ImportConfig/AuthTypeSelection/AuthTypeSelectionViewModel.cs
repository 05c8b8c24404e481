using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.AuthTypeSelection.Command;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.AuthTypeSelection
{
    /// <summary>
    /// View model for the wizard page that picks the logon type and checks the callback URL of the
    /// single gateway being imported. Leaving the page writes the chosen type and URL back into
    /// every gateway of the imported document.
    /// </summary>
    public class AuthTypeSelectionViewModel : WizardPageViewModelBase
    {
        private Dictionary<UserImportLogonType, bool> acceptedAuthTypes;
        private VerifyCallbackCommand verifyCallbackCommand;
        private UserImportLogonType selectedLogonType;
        private NetScalerConfigurationDocument importDocument;
        private string callbackUrl;
        private CallbackStatus callbackStatus;
        private ObservableCollection<AuthTypeComboBoxWrapper> wrappers;
        private AuthTypeComboBoxWrapper selectedWrapper;
        private string suggestedCallbackUrl;

        private ObservableCollection<StatusMessage> statusItems;

        readonly StatusMessage callbackDescription;
        readonly StatusMessage generatedCallbackInfo;

        /// <summary>
        /// Maps each logon type this page offers to whether it requires a callback URL. Only Domain
        /// and DomainAndRSA leave the callback optional.
        /// </summary>
        private readonly Dictionary<UserImportLogonType, bool> authTypesCallbackMapping = new Dictionary
            <UserImportLogonType, bool>()
                                                                        {
                                                                            {UserImportLogonType.Domain, false},
                                                                            {UserImportLogonType.RSA, true},
                                                                            {UserImportLogonType.DomainAndRSA, false},
                                                                            {UserImportLogonType.SMS, true},
                                                                            {UserImportLogonType.SmartCard, true},
                                                                            {UserImportLogonType.SmartCardDomain, true},
                                                                            {UserImportLogonType.SmartCardRSA, true},
                                                                            {
                                                                                UserImportLogonType.SmartCardDomainAndRSA,
                                                                                true
                                                                            },
                                                                            {UserImportLogonType.SmartCardSMS, true},
                                                                        };

        /// <summary>
        /// Logon types removed from the offered list when the console host is not domain joined.
        /// </summary>
        private readonly List<UserImportLogonType> authTypesRequiringDomain = new List
            <UserImportLogonType>()
                                                                      {
                                                                          UserImportLogonType.SmartCard,
                                                                          UserImportLogonType.SmartCardDomain,
                                                                          UserImportLogonType.SmartCardDomainAndRSA,
                                                                          UserImportLogonType.SmartCardRSA,
                                                                          UserImportLogonType.SmartCardSMS
                                                                      };


        public AuthTypeSelectionViewModel(NetScalerConfigurationDocument netDoc)
        {
            // Starts false so the page cannot be completed until a logon type is chosen and any
            // required callback is present.
            HasAllData = false;
            suggestedCallbackUrl = string.Empty;
            
            callbackDescription = new StatusMessage()
            {
                Text = Resources.GeneralSettingsControl_SilentAuthCallbackURL_Tooltip,
                StatusType = StatusType.Information
            };

            generatedCallbackInfo = new StatusMessage()
            {
                Text = Resources.GatewayImportConfig_AuthTypeSelection_CallbackMessage,
                StatusType = StatusType.Information
            };
            // Both status messages must exist before this call because it adds them to the list.
            resetStatusItems();
            
            // Wrappers must be filled before the document is assigned, because extracting the
            // document sets SelectedWrapper and then walks Wrappers.
            ResetWrappers();
            ImportedDocument = netDoc;
        }

        /// <summary>
        /// Display text for the current selection, not for the document's value. Returns an empty
        /// string for None.
        /// </summary>
        public string DocumentDefinedAuthType
        {
            get
            {
                switch (SelectedLogonType)
                {
                    case UserImportLogonType.Domain:
                        return Resources.LogonType_Domain;
                    case UserImportLogonType.DomainAndRSA:
                        return Resources.LogonType_DomainAndRSA;
                    case UserImportLogonType.SMS:
                        return Resources.LogonType_SMS;
                    case UserImportLogonType.RSA:
                        return Resources.LogonType_RSA;
                    case UserImportLogonType.SmartCard:
                        return Resources.LogonType_SmartCard_NoFallback;
                    case UserImportLogonType.SmartCardDomain:
                        return Resources.LogonType_SmartCard_Domain;
                    case UserImportLogonType.SmartCardDomainAndRSA:
                        return Resources.LogonType_SmartCard_DomainAndRSA;
                    case UserImportLogonType.SmartCardSMS:
                        return Resources.LogonType_SmartCard_SMS;
                    case UserImportLogonType.SmartCardRSA:
                        return Resources.LogonType_SmartCard_RSA;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Rebuilds the status list in place when it already exists, so a bound view keeps the same
        /// collection. The callback info line is shown only when the selected type requires a
        /// callback.
        /// </summary>
        private void resetStatusItems()
        {
            if (statusItems != null)
            {
                statusItems.Clear();
            }
            else
            {
                statusItems = new ObservableCollection<StatusMessage>();
            }
            
            if (RequiresCallback)
            {
                statusItems.Add(generatedCallbackInfo);
            }
            statusItems.Add(callbackDescription);
        }

        public ObservableCollection<StatusMessage> StatusItems
        {
            get
            {
                // Rebuilt on every read so the list follows the current RequiresCallback without a
                // separate update.
                resetStatusItems();
                return statusItems;
            }
            set
            {
                statusItems = value;
                OnPropertyChanged("StatusItems");
            }
        }

        #region Model
        /// <summary>
        /// Dictionary (as read-only) of all logon types that the import command will accept. Returned dictionary
        /// does not need to be saved or assigned to anything- just use it and let it go out of scope. All referencing is
        /// done via the dictionary 'keys'.
        /// 
        /// Dictionary values represent wether or not the logon type requires a callback URL. If the dictionary is true, 
        /// then a CU URL must be provided in the import document and be set on the UI, before allowing the import 
        /// or it will prevent the import wizard from completing. Otherwise, a callback URL is Optional, and an empty string
        /// is acceptable. This may happen legitimately in the case of SmartCard without RSA fallback activated.
        /// 
        /// The dictionary will have different membership if the Console PC is NOT Domain Joined.
        /// </summary>
        private Dictionary<UserImportLogonType, bool> AcceptedAuthTypes
        {
            // On a domain-joined host the shared mapping itself is returned and is never cached.
            // Otherwise a filtered copy is built once and cached, so the host check is not
            // repeated.
            get
            {
                if (acceptedAuthTypes != null)
                {
                    return acceptedAuthTypes;
                }
                bool isDomainJoined = AdminConsoleSnapIn.IsDomainJoinedHost;
                if (isDomainJoined)
                {
                    return authTypesCallbackMapping;
                }
                
                // Copied first so that removing entries does not change the shared mapping.
                acceptedAuthTypes = authTypesCallbackMapping.ToDictionary(pair => pair.Key, pair => pair.Value);
                
                // The filter reads acceptedAuthTypes while the loop removes from it. This is safe
                // only because Where filters the separate authTypesRequiringDomain list.
                foreach (var removeMe in authTypesRequiringDomain.Where(type => acceptedAuthTypes.ContainsKey(type)))
                {
                    acceptedAuthTypes.Remove(removeMe);
                }
                
                return acceptedAuthTypes;
            }
        }

        private void ExtractDataFromImportDocument()
        {
            // Starts at None. If the document carries an accepted type, the selection is replaced
            // with a fresh wrapper for that type.
            SelectedWrapper = new AuthTypeComboBoxWrapper(UserImportLogonType.None);

            if (ImportedDocument != null)
            {
                // Reading DocumentHasAuthType also sets DocumentAuthType, so this check must come
                // before DocumentAuthType is used.
                if (DocumentHasAuthType)
                {
                    SelectedWrapper = new AuthTypeComboBoxWrapper(DocumentAuthType);
                }
                else
                {
                    ResetWrappers();
                }
                // First() still throws when the array is empty. The null fallback only guards
                // against a null array.
                Gateway[] gateways = ImportedDocument.Document.Gateways ?? new Gateway[0];
                // A missing callback URL becomes an empty string, which the CallbackURL setter
                // records as NoUrlProvided.
                CallbackURL = gateways.First().CallbackUrl ?? "";
            }
            else
            {
                CallbackURL = "";
            }
        }
        /// <summary>
        /// Fills the list with a None entry at index 0, followed by one entry per accepted type in
        /// dictionary key order, and selects None.
        /// </summary>
        private void ResetWrappers()
        {
            var noneWrapper = new AuthTypeComboBoxWrapper(UserImportLogonType.None);
            if (Wrappers == null)
            {
                Wrappers = new ObservableCollection<AuthTypeComboBoxWrapper>
                           {
                               noneWrapper
                           };
            }
            else
            {
                Wrappers.Clear();
                Wrappers.Add(noneWrapper);
            }
            Wrappers.AddRange((AcceptedAuthTypes.Keys.Select(key => new AuthTypeComboBoxWrapper(key))));

            SelectedWrapper = noneWrapper;
        }

        public override void OnShow()
        {
            // Clears the remembered suggestion, so the next verification captures a fresh
            // suggested URL.
            suggestedCallbackUrl = string.Empty;
            OnPropertyChanged("DescriptionText");
        }
        public override void UpdateIsValidFlags()
        {
            // Format is checked here on every validity update, but resolution is not. IsValid
            // fails only for a malformed URL or missing data, so a URL that does not resolve can
            // still pass.
            VerifyCallbackIsValid();
            IsValid = HasAllData && !this.CallbackStatus.Equals(CallbackStatus.InvalidUrl);
            // The selected type and the URL are written back to every gateway on each validity
            // update. Later pages therefore read the current choice from the document.
            foreach (var gateway in ImportedDocument.Document.Gateways)
            {
                gateway.GatewayAuthType = SelectedLogonType.ToString();
                gateway.CallbackUrl = CallbackURL;
            }
            InvalidReason = this.CallbackStatus.Equals(CallbackStatus.InvalidUrl) ? Resources.GatewayImportConfig_AuthTypeSelection_InvalidCallback : Resources.GatewayImportConfig_AuthTypeSelection_InvalidReason;
        }
        
        internal static bool IsValidUrl(string url)
        {
            // VS#0515595 The following method does not handle broken URLs very gracefully. Subtle changes to the URL can lead
            // to horribly broken code causing the console to hang. Do not remove the below check to ensure the url is not empty before executing the UrlValidator().
            
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            UrlValidator validator = new UrlValidator();
            // Counts as valid only when the validator reports no error at all.
            return validator.Validate(url).Equals(UrlValidatorResultCode.NoError);
        }

        /// <summary>
        /// Sets CallbackStatus to one of four states. Pass userRequested false when this is called
        /// after a document or selection change rather than from the verify command.
        /// </summary>
        public void VerifyCallback(bool userRequested = true)
        {
            // First, synchonously check URL formatting issues
            if (!string.IsNullOrEmpty(CallbackURL) && !IsValidUrl(CallbackURL))
            {
                this.CallbackStatus = CallbackStatus.InvalidUrl;
                return;
            }

            // Default result, used in case the worker leaves the out value unassigned. It carries
            // an empty URL and a lookup that was not attempted.
            DocumentValidationGateway validationResult = new DocumentValidationGateway("", "", false, CallbackLookupResult.VerificationNotAttempted, DocumentValidationSeverity.Message);

            // This call may hang for up to 30 seconds on bad URLs in Domain-Joined environments, so it is moved to a separate thread
            DispatchWorkThenWait(
                () => DoVerifyCallback(out validationResult), true);

            // Empty textbox = No URL given, don't try to supplant a URL
            if (string.IsNullOrEmpty(CallbackURL))
            {
                CallbackURL = "";
                this.CallbackStatus = CallbackStatus.DoesNotResolve;
            }

            // Capture the initial callbackURL for future comparisons - if the user does not overwrite the URL, we will use this internally-determined one
            // This is desired behavior to enable switching logon types more than once with previously stored configuration without the user overwriting
            if (string.IsNullOrEmpty(suggestedCallbackUrl))
            {
                // The URL reported by the first verification is kept as the suggestion. Later
                // selection changes can then restore it as long as the user has not typed over it.
                suggestedCallbackUrl = validationResult != null ? validationResult.CallbackUrl : "";
            }
            
            // Switching to an optional auth type, and the URL did not resolve AND they didn't specify anything
            if (!userRequested && SelectedLogonType != UserImportLogonType.None && !RequiresCallback)
            {
                // For automatic checks on a type that does not need a callback, any URL is dropped
                // and reported as not provided.
                CallbackURL = "";
                this.CallbackStatus = CallbackStatus.NoUrlProvided;
                return;
            }

            // Useful for correct reporting of CallbackStatus for italicizing URLs that don't match (in preview only, does not import)
            // Also allows for correctly identifying optional logon types switching to other non-empty logon types
            CallbackURL = validationResult != null ? validationResult.CallbackUrl : CallbackURL;

            bool result = validationResult != null && validationResult.CallbackUrlVerified;
            CallbackStatus = result ? CallbackStatus.Resolves : CallbackStatus.DoesNotResolve;
            return;
        }

        /// <summary>
        /// Format check only. It never clears InvalidUrl and never changes any other status.
        /// </summary>
        public void VerifyCallbackIsValid()
        {
            // if the call back URL is valid, do not modify the Callbackstatus
            if (!string.IsNullOrEmpty(CallbackURL) && !IsValidUrl(CallbackURL))
            {
                this.CallbackStatus = CallbackStatus.InvalidUrl;
            }
        }
        /// <summary>
        /// Runs on a worker thread through DispatchWorkThenWait. The result is whatever the roaming
        /// layer returns cast to DocumentValidationGateway, so it can be null.
        /// </summary>
        private void DoVerifyCallback(out DocumentValidationGateway validationResult)
        {
            IRoamingBL _roamingBL;
            _roamingBL = Utils.IoC.Resolve<IRoamingBL>();
            validationResult = _roamingBL.TestImportNetScalerConfiguration(ImportedDocument, false, null, CallbackURL) as DocumentValidationGateway;
        }

        /// <summary>
        /// Case-insensitive parse. Null, unknown or malformed text gives None instead of throwing.
        /// </summary>
        private UserImportLogonType DeriveImportLogonTypeFromString(string logonType)
        {
            try
            {
                return (UserImportLogonType)Enum.Parse(typeof(UserImportLogonType), logonType, true);
            }
            catch (Exception)
            {
                return UserImportLogonType.None;
            }
        }
        #endregion

        private void UpdateHasAllData()
        {
            // Complete when a type other than None is chosen and, if that type requires a
            // callback, the URL without its suffix is not empty.
            HasAllData = !SelectedLogonType.Equals(UserImportLogonType.None) && (!RequiresCallback || !String.IsNullOrEmpty(CallbackUrlForDisplay));
        }

        #region Properties
        /// <summary>
        /// The RoamingDocument being converted from (via Import). The persisted model for this Wizard
        /// </summary>
        public NetScalerConfigurationDocument ImportedDocument
        {
            get { return importDocument; }
            private set
            {
                if (value != importDocument)
                {
                    importDocument = value;
                    // Extraction must run before the change notifications so that bindings read
                    // the new selection and URL. VerifyCallback(false) runs last because it
                    // depends on both.
                    ExtractDataFromImportDocument();
                    OnPropertyChanged("ImportedDocument");
                    OnPropertyChanged("DocumentHasAuthType");
                    OnPropertyChanged("DocumentDefinedAuthType");
                    // don't reset the CU URL here- if the user is swapping auth types DURING an import, we should leave their previous entry alone until the end
                    VerifyCallback(false);
                }

            }
        }

        public VerifyCallbackCommand VerifyCallbackCommand
        {
            get
            {
                if (verifyCallbackCommand == null)
                {
                    verifyCallbackCommand = new VerifyCallbackCommand(this);
                }
                return verifyCallbackCommand;
            }
        }

        public bool RequiresCallback
        {
            get
            {
                bool result;
                // A type missing from the accepted set, including None, reads as not requiring a
                // callback.
                return  AcceptedAuthTypes.TryGetValue(SelectedLogonType, out result) && result;
            }
        }

        public bool DocumentHasAuthType
        {
            get
            {
                // A null document or gateway array counts as having no logon type.
                if (ImportedDocument == null || ImportedDocument.Document == null ||
               ImportedDocument.Document.Gateways == null)
                {
                    return false;
                }
                else
                {
                    // At this level, Gateways array will ONLY contain one result
                    Gateway gateway = ImportedDocument.Document.Gateways.First();
                    UserImportLogonType type = DeriveImportLogonTypeFromString(gateway.GatewayAuthType);
                    // A type this host does not offer, such as a smart card type on a
                    // non-domain-joined console, is treated as None.
                    type = AcceptedAuthTypes.ContainsKey(type) ? type : UserImportLogonType.None; // Check if the document has an invalid (for this machine) logon type
                    // This getter also sets DocumentAuthType as a side effect. Reading it is what
                    // refreshes that value.
                    DocumentAuthType = type;
                    return !type.Equals(UserImportLogonType.None);
                }
            }
        }

        /// <summary>
        /// Stores the auth type provided in the import document if it exists.
        /// </summary>
        private UserImportLogonType DocumentAuthType { get; set; }
        public CallbackStatus CallbackStatus
        {
            get { return callbackStatus; }
            set
            {
                if (CallbackStatus != value)
                {
                    callbackStatus = value;
                    OnPropertyChanged("CallbackStatus");
                    OnPropertyChanged("ValidCallbackURL");
                    OnPropertyChanged("CallbackValidityTooltip");
                }
            }
        }
        /// <summary>
        /// Used with Resolves, DoesNotResolve, NoUrlProvided and InvalidUrl to tell the user whether or not to use the call back URL.
        /// </summary>
        public string CallbackValidityTooltip
        {
            get
            {
                switch (CallbackStatus)
                {
                    case CallbackStatus.Resolves:
                        return Resources.GatewayImportConfig_AuthTypeSelection_ValidUrl;
                    case CallbackStatus.DoesNotResolve:
                        return Resources.GatewayImportConfig_AuthTypeSelection_InvalidUrl;
                    case CallbackStatus.InvalidUrl:
                        return Resources.GatewayImportConfig_AuthTypeSelection_NotAUrl;
                    case CallbackStatus.NoUrlProvided:
                        return Resources.GatewayImportConfig_AuthTypeSelection_NoUrlGiven;
                    default:
                        return string.Empty;
                }
            }
        }
        public string CallbackURL
        {
            get { return callbackUrl; }
            set
            {
                value = (value ?? "").Trim();  // Normalize the value
                // A value consisting only of the suffix counts as no URL, so a stored bare suffix
                // is treated as empty.
                if (value.Equals(Resources.AddEditSilentAuthUrlCommand_SilentAuthCallbackURL_Suffix, StringComparison.OrdinalIgnoreCase))
                {
                    value = "";
                }
                if (callbackUrl != value)
                {
                    callbackUrl = value;
                    // Only the empty case sets a status here. Any other new value keeps the
                    // previous status until it is verified again.
                    if (callbackUrl == "")
                    {
                        CallbackStatus = CallbackStatus.NoUrlProvided;
                    }
                    OnPropertyChanged("CallbackUrlForDisplay");
                    OnPropertyChanged("IsCallbackUrlEmpty");
                    UpdateHasAllData();
                }
            }
        }
        public bool IsCallbackUrlEmpty
        {
            get { return string.IsNullOrEmpty(CallbackURL); }
        }
        /// <summary>
        /// The user edits the URL without its fixed suffix. The setter appends the suffix and the
        /// getter removes it.
        /// </summary>
        public string CallbackUrlForDisplay
        {
            get
            {
                if (CallbackURL == null)
                {
                    return "";
                }
                else
                {
                    // Strip the Suffix
                    return Regex.Replace(CallbackURL, Resources.AddEditSilentAuthUrlCommand_SilentAuthCallbackURL_Suffix, string.Empty, RegexOptions.IgnoreCase);
                }
            }
            set
            {
                // Normalize the value
                value = (value ?? "").Trim();
                
                // An empty entry stays empty, so a bare suffix is never stored.
                if (!string.IsNullOrEmpty(value))
                {
                    // Append back the correct Suffix
                    value += Resources.AddEditSilentAuthUrlCommand_SilentAuthCallbackURL_Suffix;
                }
                if (value != CallbackURL)
                {
                    CallbackURL = value;
                    OnPropertyChanged("CallbackUrlForDisplay");
                    UpdateHasAllData();
                }
            }
        }

        public ObservableCollection<AuthTypeComboBoxWrapper> Wrappers
        {
            get
            {
                return wrappers;
            }
            set
            {
                wrappers = value;
                // Raises "GatewayWrappers" rather than "Wrappers".
                OnPropertyChanged("GatewayWrappers");
            }
        }

        /// <summary>
        /// If there is no document present, and the None logon type was selected, alert the user that they are required to select
        /// the logon type manually.
        /// 
        /// Used to control whether or not the error message is displayed.
        /// </summary>
        public bool AwaitingUserSelection
        {
            get { return SelectedLogonType.Equals(UserImportLogonType.None); }
        }
        public string CallbackLabelText
        {
            get
            {
                return RequiresCallback ? Resources.GatewayImportConfig_AuthTypeSelection_Callback_Label_Required : Resources.GatewayImportConfig_AuthTypeSelection_Callback_Label_Optional;
            }
        }

        /// <summary>
        /// Applied only when the URL is still the suggested one or is empty. A URL the user typed
        /// is left alone. Types that do not need a callback clear the URL, and types that do
        /// restore the suggestion and verify it.
        /// </summary>
        private void CallbackSelectionTasks()
        {
            if (!SelectedLogonType.Equals(UserImportLogonType.None))
            {
                // Make the callback type match the required state, if the user has not specified their own. Reverting to stored entry is desired.
                if (CallbackURL.Equals(suggestedCallbackUrl, StringComparison.OrdinalIgnoreCase) || String.IsNullOrEmpty(CallbackUrlForDisplay))
                {
                    if (!RequiresCallback)
                    {
                        CallbackURL = "";
                        this.CallbackStatus = CallbackStatus.NoUrlProvided;
                    }
                    else
                    {
                        CallbackURL = suggestedCallbackUrl;
                        VerifyCallback(true);
                    }
                }
            }
        }

        public AuthTypeComboBoxWrapper SelectedWrapper
        {
            get { return selectedWrapper; }
            set
            {
                if (value != selectedWrapper)
                {
                    selectedWrapper = value;
                    OnPropertyChanged("SelectedWrapper");

                    #region Various dependent property changes
                    OnPropertyChanged("SelectedLogonType");
                    OnPropertyChanged("DocumentHasAuthType");
                    OnPropertyChanged("RequiresCallback");
                    OnPropertyChanged("StatusItems");
                    OnPropertyChanged("AwaitingUserSelection");
                    OnPropertyChanged("CallbackLabelText");
                    #endregion
                    
                    // Null only during construction, before the first URL has been extracted.
                    if (CallbackURL != null)
                    {
                        CallbackSelectionTasks();
                    }
                    UpdateUIOnSelectionChange(value);
                }
            }
        }

        private void UpdateUIOnSelectionChange(AuthTypeComboBoxWrapper wrapper)
        {
            // A null wrapper is handled as an Object wrapper. Wrappers.Contains then decides
            // whether anything happens.
            WrapperContains type = wrapper != null ? wrapper.WrapperContains : WrapperContains.Object;

            #region Manage the selection
            // When a real entry is chosen and the first entry in the list is a placeholder, that
            // placeholder is removed so it cannot be selected again.
            if (type.Equals(WrapperContains.Object) && Wrappers.Contains(wrapper))
            {
                bool selectionIsPlaceholder = Wrappers.First().WrapperContains.Equals(WrapperContains.Placeholder);
                if (selectionIsPlaceholder)
                {
                    Wrappers.Remove(Wrappers.First());
                }
            }
            #endregion

            UpdateHasAllData();
        }
        public UserImportLogonType SelectedLogonType
        {
            get { return SelectedWrapper == null ? UserImportLogonType.None : SelectedWrapper.WrappedObject; }
        }
        #endregion

        #region Wizard Display Methods
        public override string DisplayName
        {
            get { return Resources.GatewayImportConfig_AuthTypeSelection_Page_Name; }
        }
        public override string TitleText
        {
            get { return Resources.GatewayImportConfig_AuthTypeSelection_Page_WindowTitle; }
        }
        public override string DescriptionText
        {
            get
            {
                // Hosts that are not domain joined get description texts of their own, because
                // smart card types are not offered there.
                if (AdminConsoleSnapIn.IsDomainJoinedHost)
                {
                    return DocumentHasAuthType
                               ? Resources
                                     .GatewayImportConfig_AuthTypeSelection_Page_Description_Review
                               : Resources
                                     .GatewayImportConfig_AuthTypeSelection_Page_Description_Select;
                }
                else
                {
                    return DocumentHasAuthType ?
                        Resources.GatewayImportConfig_AuthTypeSelection_Page_Description_Review_No_SmartCard : Resources.GatewayImportConfig_AuthTypeSelection_Page_Description_Select_No_SmartCard;
                }
            }
        }
        #endregion
    }
}
