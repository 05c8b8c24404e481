using System.Collections.Generic;

namespace Obrotro.DeliveryServices.AccountsService
{
    /// <summary>
    /// Configuration for the Accounts Service
    /// </summary>
    public class AccountsServiceConfiguration
    {
        /// <summary>
        /// Creates a <see cref="AccountsServiceConfiguration"/>
        /// </summary>
        public AccountsServiceConfiguration()
        {
           // Starts empty so a configuration built in code never has a null account list.
           Accounts = new List<AccountConfiguration>();
        }

        /// <summary>
        /// A collection of <see cref="AccountConfiguration"/>.
        /// </summary>
        public List<AccountConfiguration> Accounts { get;  set; }
    }
}
