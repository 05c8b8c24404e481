/*
 * Reads the private static "initialized" flag of Castle's PerWebRequestLifestyleModule by
 * reflection, so callers can tell whether that module has started.
 */
namespace Obrotro.DeliveryServices.WindsorServiceLocator.CustomLifestyles
{
    using System.Reflection;

    using Castle.MicroKernel.Lifestyle;

    public class PerWebRequestLifestyleModuleUtils
    {
        /// <summary>
        /// The field lookup runs once per process and is reused on every IsInitialized read.
        /// </summary>
        private static readonly FieldInfo InitializedFieldInfo = typeof(PerWebRequestLifestyleModule).GetField("initialized", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetField);

        public static bool IsInitialized
        {
            get { return (bool)InitializedFieldInfo.GetValue(null); }
        }
    }
}
