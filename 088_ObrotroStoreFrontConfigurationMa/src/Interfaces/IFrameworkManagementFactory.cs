using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.ConfigurationManager.Interfaces
{
    /// <summary>
    /// Framework Management Factory.
    /// </summary>
    public interface IFrameworkManagementFactory
    {
        /// <summary>
        /// Creates this instance.
        /// </summary>
        /// <returns>
        /// Framework Management.
        /// </returns>
        IFrameworkManagement Create();
    }
}
