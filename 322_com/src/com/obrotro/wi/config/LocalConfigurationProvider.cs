/*
 * Opens configuration files from disk or from the environment's resources, depending on whether
 * the configured folder is an absolute path.
 */
namespace com.obrotro.wi.config
{
    using System.IO;
    using System.Globalization;
    using com.obrotro.wing;

    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// Provides an instance of the program configuration
    /// </summary>
    public class LocalConfigurationProvider : LocalConfigurationProviderBase
    {
        #region Public methods

        public LocalConfigurationProvider(StaticEnvironmentAdaptor envAdaptor, ReloadHandler reloadHandler, string configurationLocation, CultureInfo defaultLocale)
            : base(envAdaptor, reloadHandler, configurationLocation, defaultLocale) { }

        #endregion

        #region Private methods

        protected override Stream getConfigStream(string filename)
        {
            Stream retv = null;

            /* configurationLocation is relative to application root unless rooted*/
            string configPath = getConfigurationFolder();

            if (Path.IsPathRooted(configPath))
            {
                // The folder and file name are joined by plain concatenation, so any separator
                // between them must come from the folder string.
                retv = new FileStream(configPath + filename, FileMode.Open, FileAccess.Read);
            }
            else
            {
                // Relative folders are looked up as resources in the config area, with a leading
                // '/'.
                retv = envAdaptor.getResourceStream(StaticEnvironmentAdaptorConst.CONFIG, "/" + configPath + filename);
            }

            // A resource that is not found surfaces as FileNotFoundException naming the configured
            // location.
            if (retv == null)
            {
                throw new FileNotFoundException(configurationLocation);
            }

            return retv;
        }
    }

    #endregion
}
