/*
 * Sets the account manager factory name in the explicit authentication settings of an
 * authentication service. The change is made in memory only, and the set cmdlet saves it
 * afterwards.
 */
using System;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFrontConfiguration;
using Obrotro.StoreFront.Authentication.AccountSelfService.Properties;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.DeliveryServices.Logging;

namespace Obrotro.StoreFront.Authentication.AccountSelfService
{
   public class AccountSelfServiceManagement
   {
       public void ConfigureSelfServiceAccountManagerFactoryName(AuthenticationService authenticationService, string name = null)
       {            
           ExplicitAuthentication explicitAuthentication = authenticationService.AuthenticationSettings.GetAuthenticationSetting<ExplicitAuthentication>();
           if (explicitAuthentication == null)
           {
               throw new Exception(@Resources.ExplictConfigurationNotFound);
           }
            // A null or omitted name is stored as an empty string, which the set cmdlet uses to
            // mean that there is no factory.
            explicitAuthentication.AccountManagerFactoryName = name ?? string.Empty;

       }
   }
}
