namespace Obrotro.DeliveryServices.DazzleResources.Installer.DatabaseSetup
{
    using System.Collections.Generic;

    using Microsoft.Win32;

    /// <summary>
    /// Finds the SQL Server instances installed on this machine (their names under the registry's
    /// SQL Server instance list).
    /// </summary>
    public static class SqlServerUtilities
    {
        private const string InstanceNamesKey = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL";

        public static List<string> GetCompatibleSqlServerInstances()
        {
            var instances = new List<string>();
            using (var key = Registry.LocalMachine.OpenSubKey(InstanceNamesKey))
            {
                if (key != null)
                {
                    instances.AddRange(key.GetValueNames());
                }
            }

            return instances;
        }
    }
}
