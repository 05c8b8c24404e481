/*
 * Models the configuration of a credential wallet Windows service with two sections, Certificates
 * and InMemoryCredentialWallet. A static map ties each section name to a property, and
 * ConfigObjectManager uses that map to fill the properties from the Configuration and to save them
 * back. Construction, Reload and GetConfiguration each reset both properties to new objects before
 * the settings are read. Clone copies both sections onto the base clone through their own Clone
 * methods.
 */
using System.Configuration;

using Obrotro.StoreFront.Model.Common;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Manager;

namespace Obrotro.StoreFront.Model.WindowsServices.CredentialWallet
{
    /// <summary>
    /// A .NET class representing the configuration of a StoreFront credential wallet.
    /// </summary>
    public class CredentialWalletService : StoreFrontWindowsService
    {
        /// <summary>
        /// Built once in the static constructor and shared by every instance for loading and
        /// saving.
        /// </summary>
        private static readonly ConfigObjectManagerMap ManagerMap;

        public Certificates Certificates { get; set; }
        public InMemoryCredentialWallet InMemoryCredentialWallet { get; set; }

        public CredentialWalletService(Configuration configuration, System.Guid tenantId, System.Guid featureInstanceId, bool populate = true)
            : base(configuration, tenantId, featureInstanceId)
        {
            Initialize();
            // Passing false skips reading the configuration. GetCloneableModel constructs with
            // false, which leaves both sections as empty new objects.
            if (populate)
            {
                var configManager = new ConfigObjectManager(ManagerMap);
                configManager.PopulateObjects(configuration, this);
            }
        }

        private void Initialize()
        {
            Certificates = new Certificates();
            InMemoryCredentialWallet = new InMemoryCredentialWallet();
        }

        public override void Reload()
        {
            // Resets both sections first, so the base reload starts from new objects.
            Initialize();
            base.Reload();
        }

        public override IConfigBasedFeature Clone()
        {
            // The base Clone must return a CredentialWalletService. Any other result ends with the
            // exception below.
            var featureClone = base.Clone() as CredentialWalletService;
            if (featureClone == null)
            {
                throw new System.NullReferenceException("CredentialWalletService");
            }

            featureClone.InMemoryCredentialWallet = InMemoryCredentialWallet.Clone();
            featureClone.Certificates = Certificates.Clone();

            return featureClone;
        }

        protected override Obrotro.StoreFrontConfiguration.Model.ConfigBasedFeature GetCloneableModel()
        {
            return new CredentialWalletService(Configuration, TenantId, FeatureInstanceId, false);
        }

        static CredentialWalletService()
        {
            // Create the configuration map of model properties, implements object's IConfigObject with ConfigurationObjectManagerMapItem
            ManagerMap = new ConfigObjectManagerMap {
              {"certificateManager", new PropertyConfigObjectManagerMapItem<CredentialWalletService, Certificates>(x => x.Certificates)},
              {"inMemoryCredentialWallet", new PropertyConfigObjectManagerMapItem<CredentialWalletService, InMemoryCredentialWallet>(x => x.InMemoryCredentialWallet)},
             };
        }

        protected override void GetConfiguration()
        {
            // Clears both sections and fills them from the configuration before the base class
            // loads the rest.
            Initialize();

            var configManager = new ConfigObjectManager(ManagerMap);
            configManager.PopulateObjects(Configuration, this);

            base.GetConfiguration();
        }

        protected override void SetConfiguration()
        {
            var configManager = new ConfigObjectManager(ManagerMap);
            configManager.SaveObjects(Configuration, this);

            base.SetConfiguration();
        }
    }
}
