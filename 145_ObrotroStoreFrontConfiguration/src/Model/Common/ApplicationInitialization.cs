namespace Obrotro.StoreFrontConfiguration.Model.Common
{
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// Object representation of attributes for Application Initialization.
    /// Corresponds to the skipManagedModules attribute.
    /// </summary>
    public class ApplicationInitialization : IConfigObject
    {
        /// <summary>
        /// Gets or sets a value indicating whether to skip managed applications or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if to skip managed modules; otherwise, <c>false</c>.
        /// </value>
        public bool SkipManagedModules { get; set; }

        /// <summary>
        /// Deep copy the ApplicationInitialization.
        /// </summary>
        /// <returns>Deep copied ApplicationInitialization instance</returns>
        public ApplicationInitialization Clone()
        {
            // The only field is copied here. A new field must be added here too for Clone to stay
            // a full copy.
            return new ApplicationInitialization { SkipManagedModules = this.SkipManagedModules };
        }
    }
}
