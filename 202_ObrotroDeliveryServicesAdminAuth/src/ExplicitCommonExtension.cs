using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using Microsoft.Practices.Unity;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Actions;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.BL;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces.Abstractions;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Extensions;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension
{
    /// <summary>
    /// The admin console's extension for the explicit (user name and password) method: registers the
    /// shared explicit business layer and offers the trusted domains, credential wallet and password
    /// options actions.
    /// </summary>
    [AdminConsoleExtension]
    public class ExplicitCommonExtension : AuthenticationExtensionBase
    {
        /// <summary>
        /// The explicit common feature class (StoreFront model FeatureConstants.ExplicitCommonFeatureType).
        /// </summary>
        public const string ExplicitCommonFeatureClassId = "1420ef00-af55-48d3-85b9-80f2ba52403c";

        public const string CredentialWalletServiceName = "ObrotroCredentialWallet";

        public override string FeatureClassId
        {
            get { return ExplicitCommonFeatureClassId; }
        }

        public override void InitializeExtension()
        {
            IoC.RegisterType<IExplicitCommonBL, ExplicitCommonBL>(new ContainerControlledLifetimeManager());
        }

        public override IList<AuthenticationExtensionActionBase> CreateAuthenticationContextActions(AuthenticationSiteSummary authenticationSummary, List<StoreSiteSummary> storesUsingAuth)
        {
            Logger.TraceInfo("[ExplicitCommonExtension::CreateAuthenticationContextActions]");
            Actions.Clear();
            Actions.Add(new ManageDomains { AuthenticationSiteSummary = authenticationSummary, StoresUsingAuth = storesUsingAuth });
            var startCredentialWallet = new StartCredentialWalletService { AuthenticationSiteSummary = authenticationSummary, StoresUsingAuth = storesUsingAuth };
            if (startCredentialWallet.IsValid)
            {
                Actions.Add(startCredentialWallet);
            }
            Actions.Add(new PasswordOptions { AuthenticationSiteSummary = authenticationSummary, StoresUsingAuth = storesUsingAuth });
            return Actions;
        }

        /// <summary>
        /// The credential wallet's Windows service, or null when it is not installed.
        /// </summary>
        public static ServiceController GetCredentialWalletService()
        {
            return ServiceController.GetServices().FirstOrDefault(s => string.Equals(s.ServiceName, CredentialWalletServiceName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
