/*
 * Builds a labeled list of gateway settings for a review screen, from either the first gateway of
 * an imported configuration document or a roaming gateway turned into the same Gateway shape, so
 * one population path serves both sources. A roaming gateway's logon type and smart card fallback
 * are collapsed into a UserImportLogonType member name and stored as text. When the list is built,
 * that text is parsed back and mapped to a localized label. Items is filled once, during
 * construction, so assigning Gateway later does not refresh the rows, while StaUrls is recomputed
 * from Gateway on every read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Obrotro.Console.Common;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.AuthTypeSelection;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;
using SecureTicketAuthorityUrl = Obrotro.StoreFront.Model.Roaming.SecureTicketAuthorityUrl;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.PreImportReview
{
    /// <summary>
    /// Contains the data/logic for the GatewayReviewControl
    /// </summary>
    public class GatewayReviewControlViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Default constructor, initializes new instances of all widgets
        /// </summary>
        public GatewayReviewControlViewModel()
        {
            // STA information is shown unless a caller turns it off.
            this.DisplayStaInformation = true;
            // A placeholder gateway keeps Gateway non-null when only the parameterless constructor
            // runs.
            this.Gateway = new Gateway();

            // Every other constructor chains here first, so Items exists before
            // PopulateKeyValueLIst adds rows to it.
            this.Items = new KeyValueListViewModel()
            {
                KeyFontWeight = FontWeights.DemiBold
            };
        }

        /// <summary>
        /// Initializes a new instance from an import document, sample constructor
        /// </summary>
        /// <param name="importDocument"></param>
        public GatewayReviewControlViewModel(NetScalerConfigurationDocument importDocument)
            : this()
        {
            // Only the first gateway in the document is reviewed, and First throws
            // InvalidOperationException if the document has none.
            this.Gateway = importDocument.Document.Gateways.First();
            this.PopulateKeyValueLIst();
        }

        /// <summary>
        /// An initialization constructor
        /// </summary>
        /// <param name="roamingGateway"></param>
        public GatewayReviewControlViewModel(RoamingGateway roamingGateway)
            : this()
        {
            this.Gateway = this.ConvertRoamingGateway(roamingGateway);
            this.PopulateKeyValueLIst();
        }


        /// <summary>
        /// Translates the roaming gateway object to a NetScaler gateway (used for reusing code)
        /// </summary>
        /// <param name="roamingGateway"></param>
        /// <returns></returns>
        private Gateway ConvertRoamingGateway(RoamingGateway roamingGateway)
        {
            // Missing URIs and null strings become empty strings, so their rows still appear with
            // blank values. Each STA entry is copied with its id and URL, duplicates included;
            // only StaUrls filters them through SelectUnique.
            return new Gateway
            {
                Address = roamingGateway.Location == null ? "" : roamingGateway.Location.AbsoluteUri,
                GslbAddress = roamingGateway.GslbLocation == null ? "" : roamingGateway.GslbLocation.AbsoluteUri,
                VipAddress = roamingGateway.IpAddress ?? "",
                GatewayMode = roamingGateway.NetScalerGatewayMode ?? "",
                GatewayEdition = roamingGateway.Edition.ToString(),
                GatewayAuthType = this.ConvertGatewayLogonType(roamingGateway),
                CallbackUrl = roamingGateway.CallbackUrl == null ? "" : roamingGateway.CallbackUrl.AbsoluteUri,
                Stas = roamingGateway.SecureTicketAuthorityUrls.Select(
                    (sta) => new Sta
                    {
                        Id = sta.AuthorityId,
                        Url = sta.StaUrl
                    }).ToArray()
            };
        }


        /// <summary>
        /// Generates a user import logon type from a roaming gateway object
        /// </summary>
        /// <param name="gateway"></param>
        /// <returns></returns>
        private UserImportLogonType GenerateImportLogonTypeFromRoamingGateway(RoamingGateway gateway)
        {
            // Maps the gateway's logon setting to an import logon type. For example, Logon
            // SmartCard with fallback RSA gives SmartCardRSA. That is stored as the text
            // "SmartCardRSA" and later shown as the LogonType_SmartCard_RSA resource.
            GatewayLogonType gatewayLogon = gateway.Logon;

            switch (gatewayLogon)
            {
                case GatewayLogonType.Domain:
                    {
                        return UserImportLogonType.Domain;
                    }

                case GatewayLogonType.RSA:
                    {
                        return UserImportLogonType.RSA;
                    }

                case GatewayLogonType.DomainAndRSA:
                    {
                        return UserImportLogonType.DomainAndRSA;
                    }

                case GatewayLogonType.SMS:
                    {
                        return UserImportLogonType.SMS;
                    }

                // GatewayKnows has no import counterpart of its own and is treated as smart card
                // with no fallback.
                case GatewayLogonType.GatewayKnows:
                    {
                        return UserImportLogonType.SmartCard;
                    }

                case GatewayLogonType.SmartCard:
                    {
                        // The fallback is read only for SmartCard logon. Any fallback other than
                        // the four listed gives plain SmartCard.
                        GatewayLogonType smartCardFallback = gateway.SmartCardFallback;

                        switch (smartCardFallback)
                        {
                            case GatewayLogonType.Domain:
                                {
                                    return UserImportLogonType.SmartCardDomain;
                                }
                            case GatewayLogonType.RSA:
                                {
                                    return UserImportLogonType.SmartCardRSA;
                                }
                            case GatewayLogonType.DomainAndRSA:
                                {
                                    return UserImportLogonType.SmartCardDomainAndRSA;
                                }
                            case GatewayLogonType.SMS:
                                {
                                    return UserImportLogonType.SmartCardSMS;
                                }
                            default:
                                {
                                    return UserImportLogonType.SmartCard;
                                }
                        }
                    }
                // Unlisted logon values become None, which later turns into an empty string and an
                // empty label.
                default:
                    {
                        return UserImportLogonType.None;
                    }
            }
        }

        /// <summary>
        /// ImportLogonType to string
        /// </summary>
        /// <param name="logonType">the logon type to convert</param>
        /// <returns></returns>
        private string ConvertImportLogonTypeToString(UserImportLogonType logonType)
        {
            // None becomes an empty string. Other values keep their enum member name, which
            // DeriveLogonTypeFromString parses back into the same member.
            return logonType.Equals(UserImportLogonType.None) ? "" : logonType.ToString();
        }

        /// <summary>
        /// Converts a gateway logon type (string) to a user friendly string
        /// </summary>
        /// <param name="gateway"></param>
        /// <returns></returns>
        private string ConvertGatewayLogonType(RoamingGateway gateway)
        {
            UserImportLogonType logonType = this.GenerateImportLogonTypeFromRoamingGateway(gateway);
            return this.ConvertImportLogonTypeToString(logonType);
        }

        /// <summary>
        /// Converts an authentication type from string to enum
        /// </summary>
        /// <param name="logonType">the string to convert</param>
        /// <returns>Returns UserImportLogonType.None if it fails for any reason</returns>
        private UserImportLogonType DeriveLogonTypeFromString(string logonType)
        {
            try
            {
                // The match ignores case, so "smartcardrsa" also parses. A null string, an empty
                // string or an unknown name makes Enum.Parse throw, and the catch returns None.
                return (UserImportLogonType)Enum.Parse(typeof(UserImportLogonType), logonType, true);
            }
            catch (Exception)
            {
                return UserImportLogonType.None;
            }
        }

        /// <summary>
        /// Maps each logon type to its localized label. None and any unlisted value give an empty
        /// label.
        /// </summary>
        private string GetUiFriendlyLogonString(UserImportLogonType logonType)
        {
            switch (logonType)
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
                    return "";
            }
        }

        /// <summary>
        /// Used for GatewayAuthType, which holds the document's own text for imported gateways or
        /// the output of ConvertImportLogonTypeToString for roaming gateways. Text that matches no
        /// member name ends up as an empty label.
        /// </summary>
        private string GetUiFriendlyLogonString(string logonTypeString)
        {
            UserImportLogonType logonType = this.DeriveLogonTypeFromString(logonTypeString);
            return this.GetUiFriendlyLogonString(logonType);
        }

        /// <summary>
        /// Populates the key value list control properties
        /// </summary>
        private void PopulateKeyValueLIst()
        {
            // The order of these calls sets the row order on screen. A row is added even when its
            // value is empty, because AddItemIfValid checks only the key.
            this.AddItemIfValid(Resources.GatewayReview_Address, this.Gateway.Address);
            this.AddItemIfValid(Resources.GatewayReview_GSLB_Address, this.Gateway.GslbAddress);
            this.AddItemIfValid(Resources.GatewayReview_VIP_Address, this.Gateway.VipAddress);
            this.AddItemIfValid(Resources.GatewayReview_Gateway_Mode, this.Gateway.GatewayMode);
            this.AddItemIfValid(Resources.GatewayReview_Gateway_Edition, this.Gateway.GatewayEdition);
            // The stored logon type text is shown through its localized label, not as the raw
            // text.
            this.AddItemIfValid(Resources.GatewayReview_Gateway_Type, this.GetUiFriendlyLogonString(this.Gateway.GatewayAuthType));
            this.AddItemIfValid(Resources.GatewayReview_Callback_URL, this.Gateway.CallbackUrl);
        }

        /// <summary>
        /// Adds a new key/value to the internal KeyValueListViewModel but checks for validity
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        private void AddItemIfValid(string key, string value)
        {
            // A row is skipped only when its label resource is null or empty.
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            // A null value is replaced with an empty string before the row is created.
            value = value ?? "";

            this.Items.AddItem(new KeyValueListItem(key, value));
        }


        /// <summary>
        /// Returns unique Sta urls
        /// </summary>
        public List<string> StaUrls
        {
            // Built again on each read from the current Gateway.Stas, so it follows later changes
            // to Gateway, unlike Items.
            get { return ListUtilities.SelectUnique(Gateway.Stas.Select(sta=>sta.Url)).ToList(); }
        }


        /// <summary>
        /// true if the sta information is displayed on the control, false otherwise
        /// </summary>
        public bool DisplayStaInformation { get; set; }
        /// <summary>
        /// The items to display in the control, will not be null
        /// </summary>
        public KeyValueListViewModel Items { get; private set; }
        /// <summary>
        /// The currently displayed gateway
        /// </summary>
        public Gateway Gateway { get; set; }
        /// <summary>
        /// Required event for Data Binding
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
