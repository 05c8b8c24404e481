namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    using System.Collections.Generic;

    public class XdStatePatch
    {
        /// <summary>
        /// Values to Patch
        /// </summary>
        public IDictionary<string, object> Values { get; set; }

        /// <summary>
        /// Conditions for the Patch
        /// </summary>
        public string Conditions { get; set; }
    }
}
