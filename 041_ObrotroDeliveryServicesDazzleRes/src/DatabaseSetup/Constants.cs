/*
 * Holds fixed names for the subscription database files, their folder under the application, the
 * connection-string entry and the feature class id. The class id equals
 * DazzleResourcesConstants.DAZZLE_RESOURCES_CLASS_ID.
 */
using System;

namespace Obrotro.DeliveryServices.DazzleResources.Installer.DatabaseSetup
{
    public class Constants
    {
        public Constants()
        {
        }

        public static readonly string MdfFileName = "Subscription.mdf";

        public static readonly string LogFileName = "Subscription_log.ldf";

        public static readonly string DatabaseDestinationFolder = "APP_DATA\\database";

        public static readonly string DazzleConnectionName = "DazzleResources.DataSource";

        public static readonly Guid DazzleFeatureClassId = new Guid("5af80ac4-488f-43bb-a162-3cfef90ea5ff");
    }
}
