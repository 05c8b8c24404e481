/*
 * Converts between a collection of UserAgentElement entries and the UserAgentsRedirect model,
 * which holds UserAgentRedirect items. Set clears the collection and adds one element per model
 * item through UserAgentElement.Set. Get builds a new UserAgentsRedirect from each element's Get
 * in Entries order.
 */
namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System;
    using System.Configuration;
    using System.Linq;
    using Obrotro.DeliveryServices.Configuration.Abstractions;
    using StoreFront.Model.Roaming;
    using StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// No AddItemName is given, so entries use the framework's default "add" item name rather than
    /// a custom one.
    /// </summary>
    [ConfigurationCollection(typeof(UserAgentElement))]
    public sealed class UserAgentRedirectElementCollection : ConfigurationElementCollection<string, UserAgentElement>, IConfigManagement 
    {
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var userAgentElementCollection = configurationObject as UserAgentsRedirect;

            if (userAgentElementCollection == null)
            {
                throw new NullReferenceException("UserAgentsRedirect");
            }

            this.Clear();

            foreach (var userAgentElement in userAgentElementCollection)
            {
                var element = new UserAgentElement();
                element.Set(userAgentElement);

                this.Add(element);
            }
        }

        public IConfigObject Get()
        {
            var redirect = new UserAgentsRedirect();
            this.Entries().ToList().ForEach(ent => redirect.Add((UserAgentRedirect) ent.Get()));

            return redirect;
        }
    }

}
