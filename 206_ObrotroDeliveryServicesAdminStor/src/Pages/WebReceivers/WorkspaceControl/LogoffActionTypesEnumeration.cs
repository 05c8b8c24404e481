/*
 * Supplies the LogoffAction options, each paired with its localized label, as an EnumCollection
 * that the converter searches.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.WorkspaceControl
{
    using System.Collections.Generic;
    using Obrotro.DeliveryServices.Admin.Stores.Properties;
    using Obrotro.DeliveryServices.Admin.Utils.Enum;
    using Obrotro.StoreFront.Model.ReceiverForWeb;

    public class LogoffActionTypesEnumeration : EnumCollection<LogoffAction>
    {
        /// <summary>
        /// The lookup method is passed to the base constructor as a delegate rather than as a table
        /// that has already been built.
        /// </summary>
        public LogoffActionTypesEnumeration()
            : base(GetResourceLookupTable)
        {
        }

        private static Dictionary<LogoffAction, string> GetResourceLookupTable()
        {
            // Three actions get labels. The collection initializer calls Add for each entry, so
            // listing one action twice would throw.
            var resourceLookupTable = new Dictionary<LogoffAction, string>
                              {
                                  { LogoffAction.Disconnect, Resources.ConfigureWorkspaceControl_LogoffActionTypesEnumeration_Disconnect },
                                  { LogoffAction.Terminate, Resources.ConfigureWorkspaceControl_LogoffActionTypesEnumeration_Terminate },
                                  { LogoffAction.None, Resources.ConfigureWorkspaceControl_LogoffActionTypesEnumeration_None }
                              };

            return resourceLookupTable;
        }
    }
}
