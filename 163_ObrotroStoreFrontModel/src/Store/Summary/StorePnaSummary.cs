using Obrotro.StoreFront.Model.Store;

namespace Obrotro.StoreFront.Model.Store.Summary
{
    /// <summary>
    /// Class representing a .NET class representing a summary of a StoreFront Store
    /// </summary>
    public class StorePnaSummary
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StorePnaSummary"/> class
        /// </summary>
        /// <param name="storeService">An instance of a StoreFront Store service</param>
        /// <param name="pnaEnabled"></param>
        /// <param name="defaultPna"></param>
        public StorePnaSummary(StoreService storeService, bool pnaEnabled, bool defaultPna)
        {
            // Holds the store, whether PNA is on, and whether this store is the default PNA
            // service.
            this.StoreService = storeService;
            this.PnaEnabled = pnaEnabled;
            this.DefaultPnaService = defaultPna;
        }

        /// <summary>
        /// Gets an instance of a StoreFront Store service
        /// </summary>
        public StoreService StoreService { get; private set; }

        public bool PnaEnabled { get; private set; }

        public bool DefaultPnaService { get; private set; }
    }
}
