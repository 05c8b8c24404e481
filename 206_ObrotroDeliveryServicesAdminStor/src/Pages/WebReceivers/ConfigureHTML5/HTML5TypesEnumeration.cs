/*
 * Lists the HTML5Settings values with display text from the resource strings. The base
 * EnumCollection receives a method that builds the table from each value to its text.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ConfigureHTML5
{
    using System.Collections.Generic;
    using Obrotro.DeliveryServices.Admin.Utils.Enum;
    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

    public class HTML5TypesEnumeration : EnumCollection<HTML5Settings>
    {
        public HTML5TypesEnumeration()
            : base(GetResourceLookupTable)
        {
        }

        /// <summary>
        /// Maps Off, Preferred and Full to their deploy-option resource strings. The base
        /// constructor receives this method itself, not its result, and a new dictionary is built
        /// each time it runs.
        /// </summary>
        private static Dictionary<HTML5Settings, string> GetResourceLookupTable()
        {
            var resourceStrings = new Dictionary<HTML5Settings, string>
                                      {
                                          { HTML5Settings.Off, Properties.Resources.ConfigureHTML5_DeployOptions_InstallLocally },
                                          { HTML5Settings.Preferred, Properties.Resources.ConfigureHTML5_DeployOptions_UseIfLocalFails },
                                          { HTML5Settings.Full, Properties.Resources.ConfigureHTML5_DeployOptions_UseOnlyHTML5 }
                                      };
            return resourceStrings;
        }
    }
}
