using System.Collections.Generic;
using System.ComponentModel;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;

namespace Obrotro.DeliveryServices.RoamingFeature.Installer.AccountsUpgrade
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO;

    /// <summary>
    /// Step to upgrade the accounts information from service records in the old store when upgrading from 12.1 to 13.0"
    /// </summary>
    public class AccountsUpdateRoamingFromStoresDeploymentStep : Obrotro.DeliveryServices.Framework.Deployment.DeploymentStep
    {
        /// <summary>
        /// The Framework Controller
        /// </summary>
        private IFrameworkController FrameworkController { get; set; }

        /// <summary>
        /// The original version
        /// </summary>
        private Version OriginalVersion { get; set; }

        /// <summary>
        /// The Roaming instance
        /// </summary>
        private WebFeatureInstance RoamingInstance { get; set;}

        /// <summary>
        /// The Previous Roaming instance
        /// </summary>
        private WebFeatureInstance PreviousRoamingInstance { get; set; }

        /// <summary>
        /// The Authentication router instance
        /// </summary>
        private WebFeatureInstance AuthInstance { get; set; }

        /// <summary>
        /// List of All Store Instances
        /// </summary>
        private List<WebFeatureInstance> StoreInstances { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountsUpdateRoamingFromStoresDeploymentStep"/> class.
        /// </summary>
        /// <param name="frameworkController">The Framework Controller.</param>
        /// <param name="originalVersion">The original version selected which needs to be upgraded</param>
        /// <param name="previousInstance">The Previous Instance selected on which Upgrade is being performed .</param>
        public AccountsUpdateRoamingFromStoresDeploymentStep(IFrameworkController frameworkController, Version originalVersion, RoamingFeatureInstance previousInstance)
            : base()
        {
            FrameworkController = frameworkController;
            OriginalVersion = originalVersion;
            PreviousRoamingInstance = previousInstance;
        }

        /// <summary>
        /// Executes the specified property bag.
        /// </summary>
        /// <param name="propertyBag">The property bag.</param>
        public override void Execute(IDictionary<string, object> propertyBag)
        {
            // All instances are looked up fresh on each run, so the step reflects the deployment
            // as it is at execution time.
            RoamingInstance = AccountsUpgradeUtilities.GetRoamingInstance(FrameworkController);
            StoreInstances = AccountsUpgradeUtilities.GetStoreInstances(FrameworkController);
            AuthInstance = AccountsUpgradeUtilities.GetAuthInstance(FrameworkController);
            var roamingConfig = AccountsUpgradeUtilities.GetCurrentConfig(RoamingInstance);
            // Falls back to the current roaming instance when no previous instance was given, so
            // the old config is read from the same instance's original-version files.
            var roamingConfigOriginal = AccountsUpgradeUtilities.GetOriginalConfig(PreviousRoamingInstance ?? RoamingInstance, OriginalVersion, "feature.config");
            var authDetails = AccountsUpgradeUtilities.GetAuthDetails(AuthInstance, OriginalVersion);
            // One StoreDetails per store instance; with no stores, no service records or accounts
            // are added.
            var storesDetails = StoreInstances.Select(x => AccountsUpgradeUtilities.GetStoreDetails(x, OriginalVersion)).ToList();
            // The document is changed in memory only; nothing is written until the save below.
            AccountsUpgrade.UpgradeRoamingDuringUpgrade(roamingConfig, roamingConfigOriginal, authDetails, storesDetails);
            // Overwrites the live roaming config file, so a failure earlier leaves the file
            // untouched.
            roamingConfig.Save(RoamingInstance.FindConfigurableInstance().ConfigLocation);
        }
    }

    /// <summary>
    /// Class to Upgrade the accounts information from service records in the old store when upgrading from 12.1 to 13.0"
    /// </summary>
    public class AccountsUpgrade
    {
        /// <summary>
        /// Held as a delegate so the id source for new accounts comes from one place.
        /// </summary>
        private static readonly Func<string> guidGenerator = NewGuid;

        private static string NewGuid() => Guid.NewGuid().ToString();

        /// <summary>
        /// Main Method which reads all the parts of the old stores and old configuration and creates new elements in the given new Config
        /// </summary>
        /// <param name="newRoamingConfig"></param>
        /// <param name="oldRoamingConfig"></param>
        /// <param name="auth"></param>
        /// <param name="stores"></param>
        public static void UpgradeRoamingDuringUpgrade(XmlDocument newRoamingConfig, XmlDocument oldRoamingConfig, AuthDetails auth, List<StoreDetails> stores)
        {
            // Gateways and beacons must be copied first, because the store step later looks up
            // beacons by id in the new config.
            UpgradeRoamingWithOldGatewaysAndBeacons(
                newRoamingConfig: newRoamingConfig,
                oldRoamingConfig: oldRoamingConfig);

            UpgradeRoamingWithAuthDuringUpgrade(
                newRoamingConfig: newRoamingConfig,
                auth: auth);

            // Each store adds one service record and one account; running this twice on the same
            // document would add duplicates.
            foreach (var store in stores)
            {
                UpgradeRoamingWithStoreDuringUpgrade(
                    newRoamingConfig: newRoamingConfig,
                    store: store);
            }
        }

        /// <summary>
        /// Imports the authentication data from the given store into the new config
        /// Steps involved
        /// 1. Add the signing certificate in certificate manager
        /// 2. Add new trusted issuer to new token issuer list from the newly upgraded authService config
        /// </summary>
        /// <param name="newRoamingConfig"></param>
        /// <param name="auth"></param>
        private static void UpgradeRoamingWithAuthDuringUpgrade(XmlDocument newRoamingConfig, AuthDetails auth)
        {
            // Step 1
            var authTokenProducerId = auth.OldConfig.SelectText("/configuration/obrotro.deliveryservices/tokenManager/services/service[@displayName='Authentication Token Producer']/@id");
            // The signing id selects the certificate thumb in the next query, so a missing
            // signingId also yields no thumb.
            var signingId = auth.OldConfig.SelectText("/configuration/obrotro.deliveryservices/tokenManager/services/service[@displayName='Authentication Token Producer']/relyingParties/@signingId");
            var signingThumb = auth.OldConfig.SelectText("/configuration/obrotro.deliveryservices/certificateManager/certificates/add[@id='{0}']/@thumb", signingId);
            var certificatesElement = newRoamingConfig.SelectElement("/configuration/obrotro.deliveryservices/certificateManager/certificates");

            // Skips the certificate when one with the same id already exists, so a shared
            // certificate is not added twice.
            if (!certificatesElement.HasElement("add[@id='{0}']", signingId))
            {
                var certificateAddElement = certificatesElement.CreateChildElement("add");
                certificateAddElement.SetAttribute("id", signingId);
                certificateAddElement.SetAttribute("thumb", signingThumb);
            }

            XmlElement tokenIssuerElement;
            // Step 2
            tokenIssuerElement = newRoamingConfig.SelectElement($"/configuration/obrotro.deliveryservices/tokenManager/services/service/trustedIssuers");
            // A trusted issuer is always appended, with no duplicate check, unlike the certificate
            // above.
            var tokenIssuerAddElement = tokenIssuerElement.CreateChildElement("add");
            tokenIssuerAddElement.SetAttribute("id", authTokenProducerId);
            tokenIssuerAddElement.SetAttribute("location", CombineUrlPaths(auth.ServiceBaseUrl, @"/auth/v1/token"));
            tokenIssuerAddElement.SetAttribute("verifyId", signingId);
        }

        /// <summary>
        /// Imports the Gateways and Beacons from the previous Roaming config file
        /// </summary>
        /// <param name="newRoamingConfig"></param>
        /// <param name="oldRoamingConfig"></param>
        private static void UpgradeRoamingWithOldGatewaysAndBeacons(XmlDocument newRoamingConfig, XmlDocument oldRoamingConfig)
        {
            // Gateways
            var gatewaysElement = newRoamingConfig.SelectElement("/configuration/obrotro.deliveryservices/roamingRecords/gateways");
            var gateways = oldRoamingConfig.SelectElements("/configuration/obrotro.deliveryservices/roamingRecords/gateways/gateway");
            // Elements come from another document, so they are appended as foreign children rather
            // than moved directly.
            gatewaysElement.AppendForeignChildren(gateways);

            // Internal Beacon
            var internalBeacons = oldRoamingConfig.SelectElements("/configuration/obrotro.deliveryservices/roamingRecords/beacons/internal/beacon");
            var internalBeaconsElement = newRoamingConfig.SelectElement("/configuration/obrotro.deliveryservices/roamingRecords/beacons/internal");
            internalBeaconsElement.AppendForeignChildren(internalBeacons);
            // External Beacon
            var externalBeacons = oldRoamingConfig.SelectElements("/configuration/obrotro.deliveryservices/roamingRecords/beacons/external/beacon");
            var externalBeaconsElement = newRoamingConfig.SelectElement("/configuration/obrotro.deliveryservices/roamingRecords/beacons/external");
            externalBeaconsElement.AppendForeignChildren(externalBeacons);
        }

        /// <summary>
        /// Imports the Stores data from the given store into the new config
        /// </summary>
        /// <param name="newRoamingConfig">The new roaming configuration.</param>
        /// <param name="store">The store</param>
        private static void UpgradeRoamingWithStoreDuringUpgrade(XmlDocument newRoamingConfig, StoreDetails store)
        {
            var accountsElement = newRoamingConfig.SelectElement("/configuration/obrotro.deliveryservices/roamingRecords/accounts");
            var serviceRecordsElement = newRoamingConfig.SelectElement("/configuration/obrotro.deliveryservices/roamingRecords/serviceRecords");

            // The service record is added before the account, which refers to it through the same
            // serviceRef.
            AddServiceElement(serviceRecordsElement, store);

            AddAccountElement(
                accountsElement: accountsElement,
                name: store.Name,
                serviceRef: store.ServiceRef
            );
        }

        /// <summary>
        /// Updates the store configuration post upgrade of Accounts and Roaming
        /// </summary>
        /// <param name="newStoreConfig">The new store configuration.</param>
        /// <param name="store">The store.</param>
        /// <param name="auth">The authentication.</param>
        /// <param name="newRoamingDoc">The new roaming document.</param>
        public static void UpdateStoreForAccountsPostUpgrade(XmlDocument newStoreConfig, StoreDetails store, AuthDetails auth, XmlDocument newRoamingDoc)
        {
            var storeEndPoint = CombineUrlPaths(store.ServiceBaseUrl, "endpoints/v1");
            var authEndPoint = CombineUrlPaths(auth.ServiceBaseUrl, @"endpoints/v1");
            // Finds the record by serviceRef, so the roaming document must already contain the
            // store's service record.
            var serviceRecordSourceElement = newRoamingDoc.SelectElement("/configuration/obrotro.deliveryservices/roamingRecords/serviceRecords/serviceRecord[@serviceRef='{0}']", store.ServiceRef);
            var serviceRecordRuntimeXml = GenerateRuntimeServiceRecordXml(serviceRecordSourceElement);
            var discoveryElement = newStoreConfig.SelectElement("/configuration/obrotro.deliveryservices/discovery");
            // The attribute holds a serialized XML string, not child elements.
            discoveryElement.SetAttribute("serviceRecord", serviceRecordRuntimeXml);
            discoveryElement.SetAttribute("storeendpoint", storeEndPoint);
            discoveryElement.SetAttribute("authendpoint", authEndPoint);
        }

        /// <summary>
        /// Updates the authentication configuration post upgrade of Roaming and Accounts
        /// </summary>
        /// <param name="newAuthConfig">The new authentication configuration.</param>
        /// <param name="auth">The authentication.</param>
        /// <param name="newRoamingDoc">The new roaming document.</param>
        public static void UpdateAuthForRoamingPostUpgrade(XmlDocument newAuthConfig, AuthDetails auth, XmlDocument newRoamingDoc)
        {
            // Takes the first matching service and certificate, so this assumes the roaming config
            // holds the intended ones first.
            var tokenProducerId = newRoamingDoc.SelectText("/configuration/obrotro.deliveryservices/tokenManager/services/service/@id");
            var signingId = newRoamingDoc.SelectText("/configuration/obrotro.deliveryservices/certificateManager/certificates/add/@id");
            var signingThumb = newRoamingDoc.SelectText("/configuration/obrotro.deliveryservices/certificateManager/certificates/add/@thumb");

            // Step 1 Adding signing certificate to the certificate manager
            var certAdd = newAuthConfig.CreateElement("add");
            certAdd.SetAttribute("id", signingId);
            certAdd.SetAttribute("thumb", signingThumb);
            var certificatesElement = newAuthConfig.SelectElement("/configuration/obrotro.deliveryservices/certificateManager/certificates");

            // Adding a check for Roaming instance with existing Token Producers, where certificate can be shared.
            if (!certificatesElement.HasElement("add[@id='{0}']", signingId))
            {
                // Adding it as the 3rd Item i.e. after Clear and Remove.
                certificatesElement.InsertChildAt(certAdd, 2);
            }

            // Step 2. Adding entry in token service definition of auth
            var tokenProducerAdd = newAuthConfig.CreateElement("add");
            tokenProducerAdd.SetAttribute("id", tokenProducerId);
            tokenProducerAdd.SetAttribute("encipherId", signingId);
            var relyingParties = newAuthConfig.SelectElement("/configuration/obrotro.deliveryservices/tokenManager/services/service[@displayName='{0}']/relyingParties", "Authentication Token Producer");

            // 3rd Item
            relyingParties.InsertChildAt(tokenProducerAdd, 2);
        }

        /// <summary>
        /// Generates the runtime service record XML.
        /// Converts the roaming service record to a runtime config xml
        /// </summary>
        /// <param name="sourceElement">The roaming service record element.</param>
        /// <returns></returns>
        private static string GenerateRuntimeServiceRecordXml(XmlElement sourceElement)
        {
            // ToDictionary throws if two gateways share an id.
            var gatewayLookup = sourceElement.OwnerDocument.SelectElements("/configuration/obrotro.deliveryservices/roamingRecords/gateways/gateway")
                                             .ToDictionary(gw => gw.GetAttribute("id"));

            var name = sourceElement.GetAttribute("srDescription");
            var serviceList =
            new serviceListType
            {
                SRID = sourceElement.GetAttribute("srID"),
                Name = sourceElement.GetAttribute("srName"),
                LocalisedServiceDescriptions = new[] { new localisedStringType { Value = name } },
                type = sourceElement.GetAttribute("srType"),
                Address = new addressType { Value = sourceElement.GetAttribute("srAddress") },
                Beacons = new beaconListType()
                {
                    Internal = sourceElement.SelectAttributes(@"beacons/internal/beacon/location/@path").Select(a => a.Value).ToArray(),
                    External = sourceElement.SelectAttributes(@"beacons/external/beacon/location/@path").Select(a => a.Value).ToArray()
                },
                Gateways =
                sourceElement.SelectElements(@"gateways/gateway")
                             .Select(gwRefElement => ToRuntimeGateway(gwRefElement, gatewayLookup))
                             .Where(IsNotNull)
                             .ToArray()
            };

            return XmlFormatter<serviceListType>.Format(serviceList);
        }



        /// <summary>
        /// Returns Gateway Element
        /// </summary>
        /// <param name="gatewayRefElement"></param>
        /// <param name="gatewayLookup"></param>
        /// <returns></returns>
        private static gatewayType ToRuntimeGateway(XmlElement gatewayRefElement, Dictionary<string, XmlElement> gatewayLookup)
        {
            var refId = gatewayRefElement.GetAttribute("refId");
            // Convert.ToBoolean throws on a missing or non-boolean default attribute, as an empty
            // string is not a valid boolean.
            var isDefault = Convert.ToBoolean(gatewayRefElement.GetAttribute("default"));

            var gatewayElement = gatewayLookup.GetOrDefault(refId);
            if (gatewayElement == null)
            {
                return null;
            }

            var auth = EnumParser<authType>.Parse(gatewayElement.GetAttribute("auth"));
            var fallback = EnumParser<authType>.Parse(gatewayElement.GetAttribute("smartcardfallback"));
            // The final auth type is derived from both the gateway auth and its smartcard
            // fallback.
            var finalAuth = DiscoveryDtoUtilities.GetGatewayAuthType(auth, fallback);

            return new gatewayType
            {
                Name = gatewayElement.GetAttribute("name"),
                Default = isDefault,
                Auth = finalAuth,
                Edition = EnumParser<editionType>.Parse(gatewayElement.GetAttribute("edition")),
                Location = gatewayElement.SelectText(@"location/@path"),
                RewriteMode = EnumParser<rewriteModeType>.Parse(gatewayElement.GetAttribute("rwmode"))
            };
        }

        /// <summary>
        /// Adds the account element.
        /// </summary>
        /// <param name="accountsElement">The accounts element.</param>
        /// <param name="name">The name.</param>
        /// <param name="serviceRef">The service reference.</param>
        private static void AddAccountElement(XmlElement accountsElement, string name, string serviceRef)
        {
            var accountElement = accountsElement.CreateChildElement("account");
            // Each account gets a new Guid on every run, so rerunning produces different account
            // ids.
            accountElement.SetAttribute("id", guidGenerator());
            accountElement.SetAttribute("name", name);
            accountElement.SetAttribute("description", name);
            accountElement.SetAttribute("published", "true");
            accountElement.SetAttribute("updaterType", "None");
            accountElement.SetAttribute("remoteAccessType", "None");
            // The serviceRef is inserted without escaping, so a value containing quotes or angle
            // brackets would break the markup.
            accountElement.InnerXml =
                $"<annotatedServices><clear />"
                + $@"<annotatedServiceRecord serviceRef=""{serviceRef}"">"
                + $"<metadata><plugins><clear /></plugins><trustSettings><clear /></trustSettings><properties><clear /></properties></metadata>"
                + $"</annotatedServiceRecord>"
                + $"</annotatedServices>"
                + $"<metadata><plugins><clear /></plugins><trustSettings><clear /></trustSettings><properties><clear /></properties></metadata>";
        }

        /// <summary>
        /// Adds the service record xml element.
        /// </summary>
        /// <param name="serviceRecordsElement">The service records element.</param>
        /// <param name="storeDetails">The store details.</param>
        private static void AddServiceElement(XmlElement serviceRecordsElement, StoreDetails storeDetails)
        {
            var doc = serviceRecordsElement.OwnerDocument;
            var serviceRecordElement = serviceRecordsElement.CreateChildElement("serviceRecord");
            serviceRecordElement.SetAttribute("serviceRef", storeDetails.ServiceRef);

            var name = storeDetails.OldConfig.SelectText("/configuration/obrotro.deliveryservices/serviceRecord/@srName");
            serviceRecordElement.SetAttribute("srName", name);
            // The description is set equal to the name on purpose, since older stores may hold
            // different values for them.
            serviceRecordElement.SetAttribute("srDescription", name); // Defect found after history upgrade, for older stores name & desc do not match
            var uuid = storeDetails.OldConfig.SelectText("/configuration/obrotro.deliveryservices/serviceRecord/@srID");

            // Changed as the Runtime expects a guid .Net identifier else throws error Invalid Service Record Configuration in Aggregated Account List.
            serviceRecordElement.SetAttribute("srID", uuid);

            serviceRecordElement.SetAttribute("srType", "Store");
            serviceRecordElement.SetAttribute("srAddress", storeDetails.ServiceBaseUrl + "/discovery");
            var gatewayRefXml = storeDetails.OldConfig.SelectElements("/configuration/obrotro.deliveryservices/serviceRecord/gateways/gateway")
                                 .Select(ToGatewayRefXml)
                                 .ToArray();
            var gatewayXml = string.Concat(gatewayRefXml);
            // Built from the new config, so gateways and beacons must already have been copied;
            // duplicate beacon ids across internal and external make ToDictionary throw.
            var beaconXmlById = doc.SelectElements("/configuration/obrotro.deliveryservices/roamingRecords/beacons/internal/beacon")
                                   .Concat(doc.SelectElements("/configuration/obrotro.deliveryservices/roamingRecords/beacons/external/beacon"))
                                   .ToDictionary(beaconElement => beaconElement.GetAttribute("id"), beaconElement => beaconElement.OuterXml);

            var internalBeacons = storeDetails.OldConfig.SelectElements("/configuration/obrotro.deliveryservices/serviceRecord/beacons/internal/beacon")
                         .Select(x => ToBeaconXml(x, beaconXmlById))
                         .ToArray();

            var internalBeaconsXml = string.Concat(internalBeacons);

            var externalBeacons = storeDetails.OldConfig.SelectElements("/configuration/obrotro.deliveryservices/serviceRecord/beacons/external/beacon")
             .Select(x => ToBeaconXml(x, beaconXmlById))
             .ToArray();

            var externalBeaconsXml = string.Concat(externalBeacons);

            // Replaces any existing children; each list starts with a clear element before the
            // copied entries.
            serviceRecordElement.InnerXml = $@"<gateways><clear />{gatewayXml}</gateways><beacons><internal><clear />{internalBeaconsXml}</internal>"+
                                            $@"<external><clear />{externalBeaconsXml}</external></beacons>";
        }

        /// <summary>
        /// Looks up the roaming beacon xml matching the id of the given beacon element.
        /// </summary>
        /// <param name="beaconElement"></param>
        /// <param name="beaconXmlById"></param>
        /// <returns></returns>
        private static string ToBeaconXml(XmlElement beaconElement, Dictionary<string, string> beaconXmlById)
        {
            var beaconId = beaconElement.GetAttribute("id");
            // A beacon whose id is not in the new config contributes an empty string, so it is
            // silently left out.
            var beaconConfig = beaconXmlById.GetOrDefault(beaconId) ?? "";
            return beaconConfig;
        }

        /// <summary>
        /// Converts to gateway reference xml.
        /// </summary>
        /// <param name="gatewayRefElement">The gateway reference element.</param>
        /// <returns></returns>
        private static string ToGatewayRefXml(XmlElement gatewayRefElement)
        {
            var isDefault = gatewayRefElement.GetAttribute("default");
            var refId = gatewayRefElement.GetAttribute("id");
            // Old gateway elements use "id", while new references use "refId" for the same value.
            return $@"<gateway default=""{isDefault}"" refId=""{refId}"" />";
        }

        /// <summary>
        /// Combines the URL paths.
        /// </summary>
        /// <param name="baseUrl">The base URL.</param>
        /// <param name="relativeUrl">The relative URL.</param>
        /// <returns></returns>
        private static string CombineUrlPaths([Localizable(false)] string baseUrl, [Localizable(false)] string relativeUrl)
        {
            var trimChars = new[] { '/' };
            // Exactly one slash joins the parts; example: "a/" and "/b" give "a/b".
            return baseUrl.TrimEnd(trimChars) + "/" + relativeUrl.TrimStart(trimChars);
        }

        /// <summary>
        /// Creates the XML document.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns></returns>
        public static XmlDocument CreateXmlDocument(FileInfo file)
        {
            // XmlResolver is null so loading never fetches external entities or DTDs.
            var doc = new XmlDocument { XmlResolver = null };
            doc.Load(file.FullName);
            return doc;
        }

        private static bool IsNotNull<T>(T value) where T : class
        {
            return value != null;
        }
    }
}
