namespace Obrotro.DeliveryServices.Mvc
{
    /// <summary>
    /// An instance of a class which implements this interface will be instantiated and have 
    /// it's methods called with the specified lifecycle at an appropriate point. 
    /// If any additional levels of configuration are required then a ConfigurationSection may be 
    /// defined, the completed ConfigurationSection must be accessible via a call on the Startup 
    /// instance with the name 'ModuleConfiguration'
    /// </summary>
    public interface IStartupModule
    {
        /// <summary>
        /// Called after the startup of the receiver has been configured. 
        /// Always called.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Called after the startup of the receiver has been configured. 
        /// ServiceLocation is available and all modules have called PreRegisterComponents.
        /// The normal location for registering components, particularly as dependencies.
        /// </summary>
        void RegisterComponents();

        /// <summary>
        /// The first registration opportunity available
        /// </summary>
        void PreRegisterComponents();

        /// <summary>
        /// Called after all the receivers and all modules have called RegisterComponents.
        /// </summary>
        void PostRegisterComponents();
    }
}
