namespace Obrotro.StoreFrontConfiguration.Interfaces
{
    /// <summary>
    ///     Reads and writes a config object
    /// </summary>
    public interface IConfigManagement
    {
        /// <summary>
        /// Takes the base interface, so an implementation receives any IConfigObject and must cast
        /// it.
        /// </summary>
        void Set(IConfigObject configurationObject);

        IConfigObject Get();
    }
}
