using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.FeatureData;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Framework.FeatureToggle
{
    /// <summary>
    /// The state of all features being toggled.
    /// </summary>
    public sealed class FeatureToggleState : IFeatureToggleState
    {
        /// <summary>
        ///   This is required for the dev package containing the instance to load - this is a FeaturePackage Id on the Connector.
        /// </summary>
        public const string FeaturePackageToggleKey = "FeatureToggleName";

        /// <summary>
        /// These are built-in defaults, and GetFeatureStatesFromDev copies them before they go into
        /// the table so they are never changed in place.
        /// </summary>
        static readonly List<FeatureState> FeaturesStates = new List<FeatureState>
                                                            {
                                                                new FeatureState("Obrotro.DeliveryServices.WingImpl.AlwaysOnTracing", true),
                                                                new FeatureState("Obrotro.DeliveryServices.DazzleResources.Web.AlwaysOnTracing", true),
                                                                new FeatureState("Obrotro.DeliveryServices.DazzleResourcesController.AnonymousPrelaunch", true),
                                                                new FeatureState("Obrotro.StoreFront.Roaming.NetScalerConfiguration", true),
                                                                new FeatureState("Obrotro.DeliveryServices.Admin.NetScalerImport", true),
                                                                new FeatureState("Obrotro.DeliveryServices.WebUI.ClientDetection.IfRequiredByApps", true),
                                                                new FeatureState("Obrotro.DeliveryServices.WebUI.WebviewCredentialSupport", true),
                                                                new FeatureState("Obrotro.DeliveryServices.WebUI.CsrfValidation.IgnoreOnSpecificRequests", false),
                                                                new FeatureState("Obrotro.DeliveryServices.ZonePreference",true),
                                                                new FeatureState("Obrotro.StoreFront.Authentication.Saml", true),
                                                                new FeatureState("Obrotro.StoreFront.AuthenticationToken.Jwt", false),
                                                                new FeatureState("Obrotro.StoreFront.Authentication.Cloud", false),
                                                                new FeatureState("Obrotro.StoreFront.XenMobile.SmartAccess",true),
                                                                new FeatureState("Obrotro.DeliveryServices.Authentication.SelfServiceAccountManagement",true),
                                                                new FeatureState("Obrotro.StoreFront.MultipleIISWebsites",true),
                                                                new FeatureState("Obrotro.DeliveryServices.HdxOverUdp",true),
                                                                new FeatureState("Obrotro.StoreFront.WebAndSaaSApps",false),
                                                                new FeatureState("Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson", true),
                                                                new FeatureState("Obrotro.StoreFront.DesktopICALaunch.Mapping", true),
                                                                new FeatureState("Obrotro.StoreFront.AppProtectionPolicy.Control", true),
                                                                new FeatureState("Obrotro.StoreFront.Wing.allowPartialFarmAuthFailure", false),
                                                                new FeatureState("Obrotro.StoreFront.Wing.UploadServerIdentity", true),
                                                                new FeatureState("Obrotro.StoreFront.EnableBrowserExtension", false),
                                                                new FeatureState("Obrotro.StoreFront.SupportPwaLaunch", false),
                                                                new FeatureState("StoreFrontCloudAdmin", false),
                                                                new FeatureState("StoreFrontCloudDeployment", false),
                                                                new FeatureState("StoreFrontCloudFeatureCanary", false),
                                                                new FeatureState("StoreFrontCloudTestShard", false),
                                                                new FeatureState("StoreFrontGWaaS_Product_RestrictPop", false),
                                                                new FeatureState("StoreFrontMultiTenantBrokerService", false),
                                                                new FeatureState("StoreFrontCloudSync_SkipConfigUpdates", false),
                                                                new FeatureState("StoreFrontCloudSync_AlwaysUseServiceUrls", true),
                                                            };

        /// <summary>
        /// The table is static and shared by all instances, so constructing any instance overwrites
        /// entries for every caller.
        /// </summary>
        private static readonly Dictionary<string, FeatureState> FeatureStateTable = new Dictionary<string, FeatureState>();
        private static readonly object FeatureStateTableLock = new object();

        #region Static methods

        /// <summary>
        /// When no IFeatureToggleState is registered, every toggle counts as enabled.
        /// </summary>
        public static bool IsFeatureToggleEnabled(string toggleName)
        {
            var featureToggleState = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>();
            if (featureToggleState == null)
            {
                return true;
            }

            return featureToggleState.IsEnabled(toggleName);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs an instance of feature toggle state, initialized with dev-specific features and those from server.
        /// </summary>
        public FeatureToggleState()
        {
            // Dev defaults are applied first so that controller values applied afterwards
            // overwrite any entry with the same name.
            IEnumerable<FeatureState> featureStatesFromDev = GetFeatureStatesFromDev();
            this.SetFeatureStates(featureStatesFromDev);

            IEnumerable<FeatureState> featureStatesFromController = GetFeatureStatesFromController();
            SetFeatureStates(featureStatesFromController);
        }

        /// <summary>
        /// Constructs an instance of feature toggle state, initialized from the supplied sets of information.
        /// </summary>
        /// <param name="featureStatesFromController">FeatureState information from the server, e.g. via the controller</param>
        /// <param name="featureStatesFromDev">FeatureState information from IIS, e.g. locally</param>
        /// <remarks>The controller data is dominant, there is no rule to control dev supplied state, guidance is to ignore dev supplied from server sets, dev supplied sets should accurately describe development or temporary features known at build time, and the server supplied should accurately describe production shipping features in need of override.</remarks>
        public FeatureToggleState(IEnumerable<FeatureState> featureStatesFromController, IEnumerable<FeatureState> featureStatesFromDev)
        {
            // The order matters: the controller set is applied last, so it wins on duplicate
            // names.
            SetFeatureStates(featureStatesFromDev);
            SetFeatureStates(featureStatesFromController);
        }

        #endregion

        /// <summary>
        /// Returns a shallow copy of the current table of features.
        /// </summary>
        /// <returns>A shallow copy of the current table of features, by name.</returns>
        public ReadOnlyDictionary<string, Framework.FeatureToggle.FeatureState> GetFeatureStatesSnapshot()
        {
            lock (FeatureStateTableLock)
            {
                // Only the dictionary is copied, so the FeatureState objects in the snapshot are
                // the same objects stored in the table.
                var shallowDictionary = new Dictionary<string, Framework.FeatureToggle.FeatureState>(FeatureStateTable);
                return new ReadOnlyDictionary<string, Framework.FeatureToggle.FeatureState>(shallowDictionary);
            }
        }

        /// <summary>
        /// Determines whether the specified feature is enabled
        /// </summary>
        /// <param name="name">feature name</param>
        /// <returns>Whether the feature is enabled</returns>
        public bool IsEnabled(string name)
        {
            FeatureState featureState;
            lock (FeatureStateTableLock)
            {
                // A null name makes TryGetValue throw ArgumentNullException.
                FeatureStateTable.TryGetValue(name, out featureState);
            }

            // An unknown feature counts as enabled, so an unlisted toggle is on by default.
            if (featureState == null)
            {
                return true;
            }

            return featureState.IsEnabled;
        }

        /// <summary>
        /// Applies feature states to the dictionary that holds the current feature state status.
        /// </summary>
        /// <param name="featureStates">the feature states to add</param>
        private void SetFeatureStates(IEnumerable<FeatureState> featureStates)
        {
            // A null sequence throws here. When the argument is already a List, the caller's list
            // is used without being copied.
            List<FeatureState> featureStatesList = featureStates as List<FeatureState> ?? featureStates.ToList();
            if (!featureStatesList.Any())
            {
                return;
            }

            lock (FeatureStateTableLock)
            {
                foreach (FeatureState featureState in featureStatesList)
                {
                    // Later entries with the same name overwrite earlier ones, and the stored
                    // object is the caller's object, not a copy.
                    FeatureStateTable[featureState.Name] = featureState;
                }
            }
        }

        /// <summary>
        /// Gets any configured feature states for features from the controller.
        /// </summary>
        /// <returns>Any feature states from the controller</returns>
        private IEnumerable<FeatureState> GetFeatureStatesFromController()
        {
            try
            {
                // Any failure to load from the controller is logged and treated as an empty set,
                // so the dev defaults alone decide.
                FeatureDataController controller = FeatureDataController.GetController(null, false);
                return controller.FeatureStates.ToList();
            }
            catch (Exception e)
            {
                Trace.TraceWarning("FeatureToggleState:GetFeatureStatesFromController - Failed (ignoring): {0}", e);
            }

            return new List<FeatureState>();
        }

        /// <summary>
        /// Access to the sample static table created for dev usage, to be added to from server supplied set.
        /// </summary>
        /// <returns>A shallow set of FeatureState from the static dev suppled set of features.</returns>
        private static IEnumerable<FeatureState> GetFeatureStatesFromDev()
        {
            // Copies are made so that changes to the table's entries never alter the static
            // defaults.
            return FeaturesStates.Select(fs => new FeatureState(fs)).ToList();
        }
    }
}
