using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// A general class which represents the store service configuration
    /// </summary>
    public class Service : IConfigObject
    {
        /// <summary>
        /// Whether the Store service is locked down
        /// </summary>
        public bool LockedDown
        {
            get; 
            set;
        }

        /// <summary>
        /// Whether the service permits anonymous access
        /// </summary>
        public bool Anonymous
        {
            get; 
            set;
        }

        /// <summary>
        /// Whether the service allows for automatic reconnection to sessions
        /// </summary>
        public bool AllowSessionReconnect
        {
            get; 
            set;
        }

        /// <summary>
        /// Whether the service replaces the seamless desktop image with a default fixed image
        /// </summary>
        public bool SubstituteDesktopImage
        {
            get;
            set;
        }

        /// <summary>
        /// Make a copy of this instance and all it's properties
        /// </summary>
        /// <returns></returns>
        public Service Clone()
        {
            // All four flags are booleans, so this copy is complete and independent.
            return new Service
            {
                AllowSessionReconnect = AllowSessionReconnect,
                Anonymous = Anonymous,
                LockedDown = LockedDown,
                SubstituteDesktopImage = SubstituteDesktopImage
            };
        }

        /// <summary>
        /// The ToString method
        /// </summary>
        /// <returns>A formatted string of values for this instance</returns>
        public override string ToString()
        {
            return string.Format("Locked Down:{0},Anonymous:{1},Session Reconnect:{2},SubstDesktopImage:{3}", LockedDown, Anonymous, AllowSessionReconnect, SubstituteDesktopImage);
        }
    }
}
