/*
 * Holds a single enabled flag, false by default.
 */
namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    public class StoreFrontState
    {
        public bool Enabled { get; set; }
    }
}
