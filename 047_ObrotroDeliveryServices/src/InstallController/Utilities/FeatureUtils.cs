/*
 * Checks feature setup data for database settings, orders feature instances so that dependents are
 * removed before what they depend on, and runs cleanup cmdlets through PowerShell. Each cleanup
 * method builds a fresh command runner that first loads the framework snap-in, then issues one
 * cmdlet with confirmation turned off. The ordering helpers work only on the instances passed in
 * and share no state.
 */
namespace Obrotro.DeliveryServices.InstallController.Utilities
{
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Utilities;

    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    using Obrotro.DeliveryServices.Framework.Feature;

    using PowerShell.Command.Runner;
    using PowerShell.Command.RunnerInterfaces;

    internal static class FeatureUtils
    {
        /// <summary>
        /// These are the keys HasDatabase looks up, and all four must map to non-empty values.
        /// </summary>
        public const string DatabaseNameKey = "DatabaseName";
        public const string ServerNameKey = "ServerName";
        public const string FolderNameKey = "FolderName";
        public const string ConnectionStringKey = "ConnectionString";
        /// <summary>
        /// The snap-in name loaded into each runner before its cmdlets are called.
        /// </summary>
        public const string FrameworkSnapin = "Obrotro.DeliveryServices.Framework.Commands";

        /// <summary>
        /// A missing key counts the same as an empty value, so a dictionary holding only three of
        /// the keys returns false.
        /// </summary>
        public static bool HasDatabase(Dictionary<string, string> dazzledata)
        {
            var result =
                 !string.IsNullOrEmpty(GetDataValue(ServerNameKey, dazzledata)) &&
                 !string.IsNullOrEmpty(GetDataValue(DatabaseNameKey, dazzledata)) &&
                 !string.IsNullOrEmpty(GetDataValue(FolderNameKey, dazzledata)) &&
                 !string.IsNullOrEmpty(GetDataValue(ConnectionStringKey, dazzledata));

            return result;
        }

        public static string GetDataValue(string key, Dictionary<string, string> data)
        {
            return data.ContainsKey(key) ? data[key] : null;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static IEnumerable<IFeatureInstance> SortFeatureInstancesIntoRemovalOrder(IEnumerable<IFeatureInstance> featureInstancesToRemove)
        {
            var sorted = new List<IFeatureInstance>();

            var remainingClasses = new HashSet<IFeatureInstance>(featureInstancesToRemove.ToArray());
            // Each pass takes the first remaining instance that no remaining instance points to
            // and moves it to the output. For example, if B.ParentInstance equals A.Id, A is held
            // back while B remains, so the result is B and then A.
            while (remainingClasses.Count > 0)
            {
                foreach (var featureToBeRemoved in remainingClasses.Where(remaining => !InstanceHasDependencies(remaining, remainingClasses)))
                {
                    sorted.Add(featureToBeRemoved);
                    remainingClasses.Remove(featureToBeRemoved);
                    // since we modified remaining classes we must restart the loop
                    break;
                }
            }

            return sorted;
        }

        /// <summary>
        /// Returns true when any instance in the given set names this one as its ParentInstance or
        /// in its AdditionalInstanceDependencies, meaning something still depends on it.
        /// </summary>
        public static bool InstanceHasDependencies(IFeatureInstance featureInstance, IEnumerable<IFeatureInstance> possibleDependentInstances)
        {
            return possibleDependentInstances.Any(HasDependencies(featureInstance));
        }

        private static Func<IFeatureInstance, bool> HasDependencies(IFeatureInstance featureInstance)
        {
            // The null check lets instances with no additional dependency list match only through
            // ParentInstance.
            return possibleDependent => possibleDependent.ParentInstance == featureInstance.Id || 
                (null != possibleDependent.AdditionalInstanceDependencies && possibleDependent.AdditionalInstanceDependencies.Any(d => d.DependentId == featureInstance.Id));
        }

        public static void RemoveConfiguredInstances()
        {
            // Passing Confirm as false makes the cmdlet run without prompting.
            Dictionary<string, object> queryData = new Dictionary<string, object> {{"All", null}, {"Confirm", false}, {"Upgrade", null}};
            var runner = GetCommandRunnerForFramework();
            var command = new PowerShellCommandNoResultBase("Remove-DSFeatureInstance", queryData);
            runner.RunCommand(command);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="This is an emergency cleanup, and it runs optionally. I am willing to allow it to throw an exception that we do not expect, which we can log, rather than have the setup fail in this extreme case.")]
        public static void RemoveFeatureClasses()
        {
            // Removes feature classes with the same runner setup and no confirmation prompt.
            Dictionary<string, object> queryData = new Dictionary<string, object> { { "All", null }, { "Confirm", false } };
            var runner = GetCommandRunnerForFramework();
            var command = new PowerShellCommandNoResultBase("Uninstall-DSFeatureClass", queryData);
            runner.RunCommand(command);
        }
        

        /// <summary>
        /// Demand creates the powershell command runner for the CDF framework snapin.
        /// </summary>
        /// <returns> The command runner for Framework.</returns>
        private static ICommandRunner GetCommandRunnerForFramework()
        {
            // A new runner is created on every call, so the snap-in is added again each time.
            var result = new CommandRunnerFactory().Create(true);
            result.RunCommand(new PowerShellCommandNoResultBase("Add-PSSnapin", new Dictionary<string, object>() { { "name", FrameworkSnapin } }));
            return result;
        }
    }
}
