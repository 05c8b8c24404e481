/*
 * Maps an Accounts model object to and from a keyed configuration collection of account elements.
 * Set rebuilds the collection by creating one AccountElement per Account and letting that element
 * copy itself, and Get walks the entries back into a new Accounts list.
 */
namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System;
    using System.Configuration;
    using System.Linq;
    using Obrotro.DeliveryServices.Configuration.Abstractions;
    using Obrotro.StoreFront.Model.Roaming;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    [System.Configuration.ConfigurationCollection(typeof (AccountElement), AddItemName = "account")]
    public class AccountElementCollection : ConfigurationElementCollection<string, AccountElement>, IConfigManagement
    {
        private const string AccountElementName = "account";

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // A non-null argument that is not Accounts raises NullReferenceException, while null
            // itself raises the ArgumentNullException above.
            var accounts = configurationObject as Accounts;
            if (accounts == null)
            {
                throw new NullReferenceException("Accounts");
            }

            // Clear runs before the loop so that the rebuilt entries come from the incoming
            // accounts.
            Clear();
            foreach (var account in accounts)
            {
                var element = new AccountElement();
                element.Set(account);
                Add(element);
            }
        }

        public IConfigObject Get()
        {
            var accounts = new Accounts();
            Entries().ToList().ForEach(ent => accounts.Add((Account)ent.Get()));
            return accounts;
        }
    }
}
