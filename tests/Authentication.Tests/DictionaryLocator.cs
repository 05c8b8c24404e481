using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;

namespace Authentication.Tests
{
    /// <summary>
    /// A service locator over a dictionary of the services a test gives, one for each type.
    /// </summary>
    internal sealed class DictionaryLocator : ServiceLocatorImplBase
    {
        public readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();
        protected override object DoGetInstance(Type serviceType, string key) => Services[serviceType];
        protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => Services.Values.Where(serviceType.IsInstanceOfType);
    }
}
