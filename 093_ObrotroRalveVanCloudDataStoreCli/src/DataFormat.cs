/*
 * Selects how DoHttpCall sends a request body; Text goes out as plain text.
 */
namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    public enum DataFormat
    {
        Json = 0,
        Xml,
        Text
    }
}
