namespace Obrotro.DeliveryServices.Web.IISInterfaces.Factory
{
    using Obrotro.DeliveryServices.CoreUtilities;

    /// <summary>
    ///     Creates the IIS manager implementation configured in the platform properties.
    /// </summary>
    public static class IisManagerFactory
    {
        /// <summary>
        /// Keys of the platform properties that name the implementation's assembly and type.
        /// </summary>
        private const string AssemblyPathPropertyName = "IISAssemblyPath";
        private const string IisManagerTypePropertyName = "IISManagerType";

        /// <summary>
        /// Starts from the registry values so Create works without any setup by the caller.
        /// </summary>
        static IisManagerFactory()
        {
            ResetDefaultImplementation();
        }

        /// <summary>
        /// Settable so callers can point Create at another implementation;
        /// ResetDefaultImplementation restores the registry values.
        /// </summary>
        public static string AssemblyPath { get; set; }
        public static string IisManagerType { get; set; }

        public static IIISManager Create()
        {
            Diagnostics.IisTracer.Tracer.WriteVerbose(string.Format("IisManagerFactory::Create Typename: {0} from assembly: {1}",
                IisManagerType, AssemblyPath));
            // Passing null to Create supplies no constructor arguments for the loaded type.
            var factory = new Factory<IIISManager> {AssemblyPath = AssemblyPath, Typename = IisManagerType};
            IIISManager iisManager = factory.Create(null);
            //Always reload the defaults to be sure it is an up to date implementation
            if (iisManager != null)
            {
                iisManager.Reload();
            }
            return iisManager;
        }

        /// <summary>
        ///     Resets the IIS manager to the default implementation
        /// </summary>
        public static void ResetDefaultImplementation()
        {
            // A property that is missing or not a string leaves the field null.
            AssemblyPath = StoreFrontRegistry.GetPlatformProperty(AssemblyPathPropertyName) as string;
            IisManagerType = StoreFrontRegistry.GetPlatformProperty(IisManagerTypePropertyName) as string;
        }
    }
}
