using System.Diagnostics.CodeAnalysis;


using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFrontConfiguration.Common;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Resources;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// A class that represents the settings relating to resources
    /// </summary>
    public class Resources : IConfigObject
    {
        /// <summary>
        /// Creates a deep copy of this instance
        /// </summary>
        /// <returns>A deep copy of this instance</returns>
        public Resources Clone()
        {
            // ApplicationAccessMethods has a private setter, but it can still be set in this
            // initializer because the code is inside the same class.
            return new Resources
            {
                Enumeration = Enumeration.Clone(),
                Launch = Launch.Clone(),
                ApplicationAccessMethods =  ApplicationAccessMethods.Clone()
            };
        }

        /// <summary>
        /// Gets or sets the application access methods
        /// </summary>
        /// <value>
        /// The application access methods.
        /// </value>
        public ApplicationAccessMethods ApplicationAccessMethods { get; private set; }

        /// <summary>
        /// Gets or sets the launch resource settings
        /// </summary>
        public Launch Launch { get; set; }

        /// <summary>
        /// Gets or sets the enumerate resource settings
        /// </summary>
        public Enumeration Enumeration { get; set; }

        /// <summary>
        /// Create a default instance
        /// </summary>
        public Resources()
        {
            // All three parts are created at once, so Clone can call Clone on each one without a
            // null check.
            Launch = new Launch();
            Enumeration = new Enumeration();
            ApplicationAccessMethods = new ApplicationAccessMethods();
        }
    }
}
