using System;
using Obrotro.DeliveryServices.Admin.Exceptions;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.Properties;
using Microsoft.Practices.Unity;

namespace Obrotro.DeliveryServices.Admin.Utils
{
    /// <summary>
    /// Static wrapper over one Unity container. SetContainer must run first: before that the
    /// Register methods throw NullReferenceException, while Resolve and BuildUp throw
    /// DeliveryServicesAdminException.
    /// </summary>
    public static class IoC
    {
        static IUnityContainer container;

        /// <summary>
        /// Replaces the container outright; earlier registrations are not carried over, and passing
        /// null makes later resolves throw.
        /// </summary>
        public static void SetContainer(IUnityContainer unityContainer)
        {
            container = unityContainer;
        }

        public static void RegisterType<T>()
        {           
            Logger.TraceInfo("[IoC.RegisterType] Type {0}", typeof(T).FullName);
            container.RegisterType<T>();           
        }

        /// <summary>
        /// controls the lifetime of objects for a type using the LifetimeManager used which specifies scope
        /// and implements dispose
        /// </summary>       
        /// <param name="lifetimeManager"></param>
        /// <typeparam name="T"></typeparam>
        public static void RegisterType<T>(LifetimeManager lifetimeManager)
        {
            Logger.TraceInfo("[IoC.RegisterType] Controlled {0}", typeof(T).FullName);
            container.RegisterType<T>(lifetimeManager);
        }

        /// <summary>
        /// Register a Type to a Name (Specify it when resolving the object)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        public static void RegisterType<T>(string name)
        {
            Logger.TraceInfo("[IoC.RegisterType] {0} named {1}", typeof(T).FullName, name);
            container.RegisterType<T>(name);
        }

        /// <summary>
        /// Register a Type to a Name and controls the lifetime of its objects using lifetimeManager
        /// Resolve a Type to a name
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <param name="lifetimeManager"></param>
        public static void RegisterType<T>(string name, LifetimeManager lifetimeManager)
        {
            Logger.TraceInfo("[IoC.RegisterType] Controlled {0} named {1}", typeof(T).FullName, name);
            container.RegisterType<T>(name, lifetimeManager);
        }

        /// <summary>
        /// Map a type to an interface
        /// </summary>        
        /// <typeparam name="TFrom"></typeparam>
        /// <typeparam name="TTo"></typeparam>
        public static void RegisterType<TFrom, TTo>() where TTo : TFrom
        {
            Logger.TraceInfo("[IoC.RegisterType] {0} mapped to {1}", typeof(TFrom).FullName, typeof(TTo).FullName);
            container.RegisterType<TFrom, TTo>();
        }

        /// <summary>
        /// Map a type to an interface with a name
        ///</summary>
        ///<param name="name"></param>
        /// <typeparam name="TFrom"></typeparam>
        /// <typeparam name="TTo"></typeparam>
        public static void RegisterType<TFrom, TTo>(string name) where TTo : TFrom
        {
            Logger.TraceInfo("[IoC.RegisterType] {0} mapped to {1} named {2}", typeof(TFrom).FullName, typeof(TTo).FullName, name);
            container.RegisterType<TFrom, TTo>(name);
        }

        /// <summary>
        /// Map a type to an interface and specify controlled lifetime
        /// 'useDefaultConstructor' = true : Mocking when resolving service layer/repo layer interfaces so that service layer/repo layer has empty ctr
        /// 'useDefaultConstructor' = false : registers pages and interface objects
        /// </summary>
        /// <typeparam name="TFrom"></typeparam>
        /// <typeparam name="TTo"></typeparam>
        public static void RegisterType<TFrom, TTo>(LifetimeManager lifetimeManager, bool useDefaultConstructor = false) where TTo : TFrom
        {
            Logger.TraceInfo("[IoC.RegisterType] Controlled {0} mapped to {1}", typeof(TFrom).FullName, typeof(TTo).FullName);
            if(useDefaultConstructor)
            {
                // An empty InjectionConstructor forces TTo's parameterless constructor, which must
                // exist; without it Unity makes its default choice, the constructor with the most
                // parameters.
                container.RegisterType<TFrom, TTo>(lifetimeManager, new InjectionConstructor());   
            }
            else
            {
                container.RegisterType<TFrom, TTo>(lifetimeManager); 
            }
            
        }

        /// <summary>
        /// Non-generic form for types known only at run time; there is no compile-time check that
        /// tTo derives from tFrom. A null type throws in the logging call.
        /// </summary>
        public static void RegisterType(Type tFrom, Type tTo, LifetimeManager lifetimeManager)
        {
            Logger.TraceInfo("[IoC.RegisterType] Controlled {0} mapped to {1}", tFrom.FullName, tTo.FullName);
            container.RegisterType(tFrom, tTo, lifetimeManager);
        }

        /// <summary>
        /// Map a type to an interface and specify controlled lifetime, also specify a name
        ///</summary>
        ///<param name="name"></param>
        /// <param name="lifetimeManager"></param>     
        /// <typeparam name="TFrom"></typeparam>
        /// <typeparam name="TTo"></typeparam>
        public static void RegisterType<TFrom, TTo>(string name, LifetimeManager lifetimeManager) where TTo : TFrom
        {
            Logger.TraceInfo("[IoC.RegisterType] Controlled {0} mapped to {1} named {2}", typeof(TFrom).FullName, typeof(TTo).FullName, name);
            container.RegisterType<TFrom, TTo>(name, lifetimeManager);
        }

        /// <summary>
        /// Register an instance of a Type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="instance"></param>
        public static void RegisterInstance<T>(T instance)
        {
            Logger.TraceInfo("[IoC.RegisterInstance] {0}", typeof(T).FullName);
            // Registers under the static type T, not the instance's run-time type; Unity keeps
            // this one instance for the container's lifetime.
            container.RegisterInstance(instance);
        }

        /// <summary>
        /// Resolve dependencies from the inversion of control container
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns>object of type T</returns>
        public static T Resolve<T>()
        {
            CheckContainerIsNotNullForReleaseBuild();
            // Resolving an unregistered interface throws from Unity; use ResolveOrDefault when the
            // registration is optional.
            return container != null ? container.Resolve<T>() : default(T);
        }

        /// <summary>
        /// Resolve dependencies from the inversion of control container
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <returns>object of type T</returns>
        public static T Resolve<T>(string name)
        {
            CheckContainerIsNotNullForReleaseBuild();
            return container != null ? container.Resolve<T>(name) : default(T);
        }

        /// <summary>
        /// Resolve dependencies from the inversion of control container
        /// return defaultValue if not registered
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="defaultValue"></param>
        /// <returns>defaultValue if not registered else registered object of type T</returns>
        public static T ResolveOrDefault<T>(T defaultValue = default(T))
        {
            CheckContainerIsNotNullForReleaseBuild();
            // IsRegistered only sees explicit registrations, so an unregistered concrete class
            // gives defaultValue here even though Resolve<T> could build it.
            return (container != null && container.IsRegistered<T>()) ? container.Resolve<T>() : defaultValue;
        }

        /// <summary>
        /// Resolve dependencies from the inversion of control container
        /// return defaultValue if not registered
        /// </summary>
        /// <typeparam name="T"></typeparam>        
        /// <param name="name"></param>
        /// <param name="defaultValue"></param>
        /// <returns>defaultValue if not registered else registered object of type T</returns>
        public static T ResolveOrDefault<T>(string name, T defaultValue = default(T))
        {
            CheckContainerIsNotNullForReleaseBuild();
            // The name must match the registration name exactly; an unnamed registration does not
            // count.
            return (container != null && container.IsRegistered<T>(name)) ? container.Resolve<T>(name) : defaultValue;
        }

        /// <summary>
        /// Initializes Lazy singleton objects
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="existing"></param>
        /// <param name="resolverOverrides"></param>
        /// <returns></returns>
        public static T BuildUp<T>(T existing, params ResolverOverride[] resolverOverrides)
        {
            CheckContainerIsNotNullForReleaseBuild();
            // Injects into the given object rather than creating one, and returns it.
            return (container != null) ? container.BuildUp<T>(existing) : default(T);
        }

        /// <summary>
        /// Runs in every build configuration; throws when SetContainer has not supplied a
        /// container.
        /// </summary>
        static void CheckContainerIsNotNullForReleaseBuild()
        {
            if (container == null)
            {
                throw new DeliveryServicesAdminException(Resources.IoC_Resolve_Inversion_of_Control_not_initialized);
            }
        }
    }
}
