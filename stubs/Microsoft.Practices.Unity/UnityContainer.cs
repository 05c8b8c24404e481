// Stand-in for the old Microsoft.Practices.Unity API (no registry serves it): the container,
// lifetime managers and injection members under their old names, handing on to the served
// Unity 5 package, which does the work.
using System;
using System.Linq;

namespace Microsoft.Practices.Unity
{
    public interface IUnityContainer : global::Unity.IUnityContainer
    {
    }

    public class UnityContainer : global::Unity.UnityContainer, IUnityContainer
    {
        /// <summary>Like the old container, it hands itself to the types it builds under the old interface.</summary>
        public UnityContainer()
        {
            ((global::Unity.IUnityContainer)this).RegisterInstance(typeof(IUnityContainer), null, this, new global::Unity.Lifetime.ExternallyControlledLifetimeManager());
        }
    }

    /// <summary>Wraps the Unity 5 lifetime manager that one registration uses.</summary>
    public abstract class LifetimeManager
    {
        protected LifetimeManager(global::Unity.Lifetime.ITypeLifetimeManager inner)
        {
            Inner = inner;
        }

        internal global::Unity.Lifetime.ITypeLifetimeManager Inner { get; private set; }
    }

    public class ContainerControlledLifetimeManager : LifetimeManager
    {
        public ContainerControlledLifetimeManager()
            : base(new global::Unity.Lifetime.ContainerControlledLifetimeManager())
        {
        }
    }

    public abstract class InjectionMember
    {
        internal abstract global::Unity.Injection.InjectionMember Inner { get; }
    }

    public class InjectionConstructor : InjectionMember
    {
        private readonly object[] parameterValues;

        public InjectionConstructor(params object[] parameterValues)
        {
            this.parameterValues = parameterValues;
        }

        internal override global::Unity.Injection.InjectionMember Inner
        {
            get { return new global::Unity.Injection.InjectionConstructor(parameterValues); }
        }
    }

    public abstract class ResolverOverride
    {
    }

    public static class UnityContainerExtensions
    {
        public static IUnityContainer RegisterType<T>(this IUnityContainer container, params InjectionMember[] injectionMembers)
        {
            return Register(container, typeof(T), typeof(T), null, null, injectionMembers);
        }

        public static IUnityContainer RegisterType<T>(this IUnityContainer container, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers)
        {
            return Register(container, typeof(T), typeof(T), null, lifetimeManager, injectionMembers);
        }

        public static IUnityContainer RegisterType<T>(this IUnityContainer container, string name, params InjectionMember[] injectionMembers)
        {
            return Register(container, typeof(T), typeof(T), name, null, injectionMembers);
        }

        public static IUnityContainer RegisterType<T>(this IUnityContainer container, string name, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers)
        {
            return Register(container, typeof(T), typeof(T), name, lifetimeManager, injectionMembers);
        }

        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, params InjectionMember[] injectionMembers) where TTo : TFrom
        {
            return Register(container, typeof(TFrom), typeof(TTo), null, null, injectionMembers);
        }

        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, string name, params InjectionMember[] injectionMembers) where TTo : TFrom
        {
            return Register(container, typeof(TFrom), typeof(TTo), name, null, injectionMembers);
        }

        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers) where TTo : TFrom
        {
            return Register(container, typeof(TFrom), typeof(TTo), null, lifetimeManager, injectionMembers);
        }

        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, string name, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers) where TTo : TFrom
        {
            return Register(container, typeof(TFrom), typeof(TTo), name, lifetimeManager, injectionMembers);
        }

        public static IUnityContainer RegisterType(this IUnityContainer container, Type from, Type to, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers)
        {
            return Register(container, from, to, null, lifetimeManager, injectionMembers);
        }

        public static IUnityContainer RegisterInstance<T>(this IUnityContainer container, T instance)
        {
            container.RegisterInstance(typeof(T), null, instance, new global::Unity.Lifetime.ContainerControlledLifetimeManager());
            return container;
        }

        public static T Resolve<T>(this IUnityContainer container)
        {
            return (T)container.Resolve(typeof(T), null);
        }

        public static T Resolve<T>(this IUnityContainer container, string name)
        {
            return (T)container.Resolve(typeof(T), name);
        }

        public static bool IsRegistered<T>(this IUnityContainer container)
        {
            return container.IsRegistered(typeof(T), null);
        }

        public static bool IsRegistered<T>(this IUnityContainer container, string name)
        {
            return container.IsRegistered(typeof(T), name);
        }

        public static T BuildUp<T>(this IUnityContainer container, T existing)
        {
            return (T)container.BuildUp(typeof(T), existing, null);
        }

        private static IUnityContainer Register(IUnityContainer container, Type from, Type to, string name, LifetimeManager lifetimeManager, InjectionMember[] injectionMembers)
        {
            container.RegisterType(from, to, name, lifetimeManager == null ? null : lifetimeManager.Inner,
                injectionMembers.Select(member => member.Inner).ToArray());
            return container;
        }
    }
}
