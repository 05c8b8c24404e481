// Stand-in for the old Microsoft.Practices.Unity API (continued): registering an instance under a
// name, handed on to the served Unity 5 container.
namespace Microsoft.Practices.Unity
{
    public static class UnityContainerNamedInstanceExtensions
    {
        public static IUnityContainer RegisterInstance<T>(this IUnityContainer container, string name, T instance)
        {
            container.RegisterInstance(typeof(T), name, instance, new global::Unity.Lifetime.ContainerControlledLifetimeManager());
            return container;
        }
    }
}
