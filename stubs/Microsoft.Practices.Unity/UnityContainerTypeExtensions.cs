// Stand-in for the old Microsoft.Practices.Unity API (continued): registering an instance under a
// type given at run time, handed on to the served Unity 5 container.
using System;

namespace Microsoft.Practices.Unity
{
    public static class UnityContainerTypeExtensions
    {
        public static IUnityContainer RegisterInstance(this IUnityContainer container, Type type, object instance)
        {
            container.RegisterInstance(type, null, instance, new global::Unity.Lifetime.ContainerControlledLifetimeManager());
            return container;
        }
    }
}
