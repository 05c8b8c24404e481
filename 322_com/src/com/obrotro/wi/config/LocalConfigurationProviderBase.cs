using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using com.obrotro.wing;
using com.obrotro.wing.util;
using com.obrotro.wing.core;
using PublicAPI.Logging;

namespace com.obrotro.wi.config
{
	/**
	 * This class implements some of the "plumbing" of configuration retrieval
	 * for PNAgent operation.
	 * 
	 * In particular, it instantiates a {@link WIConfiguration} and a 
	 * {@link PNAConfiguration} by parsing a configuration stream that is read in 
	 * from a configuration file.  The site information must be configured by calling
	 * the {@link setSiteInfo(String baseSiteUrl, String sitePath)} method before calling
	 * any of the getConfiguration methods; the configuration file is not required to be
	 * located until the first getConfiguration method is invoked.  If a getConfiguration
	 * method is called before the site information is set, an exception is thrown.
	 * 
	 * Subclasses supply the configuration streams by implementing {@link getConfigStream}.
	 */
	public abstract class LocalConfigurationProviderBase : ConfigurationProvider
    {
		/**
		 * A {@link StaticEnvironmentAdaptor} providing information about the environment
		 * in which Wing is operating.
		 */
		protected StaticEnvironmentAdaptor envAdaptor;

		/**
		 * Base name of the configuration file relative to an environment-dependent
		 * root directory.
		 * <p>Can be just a file name, e.g. {@code web.conf}, with the file
		 * being located in the web app root directory, or there can be multiple
		 * such files for different Site directories, e.g.
		 * {@code /Customer1/web.conf}, {@code /Customer2/web.conf}, etc.</p>
		 */
		protected String configurationLocation;

		/**
		 * The object to be called when the configuration is loaded or reloaded
		 * from the source. This object contains a callback method which provides
		 * a mechanism to act based on updates to the configuration.
		 */
		private readonly ReloadHandler reloadHandler;

        /**
          * The object to be locked while the lazy loading of wiConfig.
          */
        private readonly object wiConfigLock = new object();

		/// <summary>
		/// Bare file name taken from configurationLocation, e.g. "/Customer1/web.conf" gives
		/// "web.conf"; getConfigMap asks the subclass stream for this name, not the full location.
		/// </summary>
		private readonly String wiConfigurationFile;
		private readonly CultureInfo defaultLocale;
		/**
		 * The server-side configuration record for this provider - lazily initialized
		 * on the first call to {@link #getWIConfiguration()}, but reset when the configuration
		 * is reloaded.
		 */
		private WIConfiguration wiConfig;

        /**
		 * The object to be locked while the lazy loading of pnaConfig.
		 */
        private readonly object pnaConfigLock = new object();

		/**
		 * The server-side configuration record for PNAgent operations - lazily
		 * intialized on the first call to {@link #getPNAServerSideConfiguration()},
		 * but reset when the configuration is reloaded.
		 */
		private PNAConfiguration pnaConfig;

        /**
	 	 * The object to be locked while the lazy loading of pnaClientConfig.
	 	 */
        private readonly object pnaClientConfigLock = new object();

		/**
		 * XML representation of the client-side configuration for PNAgent operations -
		 * lazily initialized on the first call to {@link #getPNAClientSideConfiguration()},
		 * but reset when the configuration is reloaded.
		 */
		private String pnaClientConfig;

        /**
		 * The object to be locked while the lazy loading of pnaClientConfigDtd.
		 */
        private readonly object pnaClientConfigDtdLock = new object();

		/**
		 * DTD to validate the XML representation of the client-side configuration for
		 * PNAgent operations - lazily initialized on the first call to {@link
		 * #getPNAClientSideConfigurationDTD()}.
		 */
		private String pnaClientConfigDtd;

		/**
		 * Whether or not the configuration provider is fully initialized, such that
		 * the configuration is available for retrieval via the getConfiguration
		 * methods.  It safeguards against an illegal access by the clients.
		 */		
		private Boolean initialized;

        /**
		 * Whether or not the configuration has a parsing error.
		 */
        private Boolean configBrokenParseError;

        /**
         * Whether or not the configuration has a loading error.
         */
        private Boolean configBrokenLoadError;

		/// <summary>
		/// All four arguments are required; a null one fails here rather than on first
		/// configuration access.
		/// </summary>
		protected LocalConfigurationProviderBase(StaticEnvironmentAdaptor envAdaptor,
            ReloadHandler reloadHandler, String configurationLocation, 
            CultureInfo defaultLocale)
		{
            if (envAdaptor == null) {
                throw new ArgumentNullException("envAdaptor");
            }
            if (reloadHandler == null) {
                throw new ArgumentNullException("reloadHandler");
            }
            if (configurationLocation == null) {
                throw new ArgumentNullException("configurationLocation");
            }
            if (defaultLocale == null) {
                throw new ArgumentNullException("defaultLocale");
            }
			initialized = false;
			this.envAdaptor = envAdaptor;
            this.reloadHandler = reloadHandler;
			this.defaultLocale = defaultLocale;

			// Backslashes become forward slashes so the "/" searches below also split
			// Windows-style paths, e.g. "Customer1\web.conf" gives "web.conf".
			configurationLocation = configurationLocation.Replace ("\\" , "/");

			this.configurationLocation = configurationLocation;
			// With no "/" the location is already a bare file name; otherwise everything after the
			// last "/" is kept.
			wiConfigurationFile = (configurationLocation.IndexOf("/") < 0)
				? configurationLocation
				: configurationLocation.Substring(configurationLocation.LastIndexOf("/") + 1);
		}

		/**
		 * Retrieves the server-side configuration for WI operations.
		 */
		public WIConfiguration getWIConfiguration()
		{
			if (!initialized)
			{
				throw new InvalidOperationException("setSiteInfo must be called first");
			}

            // Fast path without the lock; the lock below re-checks so concurrent first callers
            // build the configuration only once.
            if (wiConfig != null)
            {
                return wiConfig;
            }
            lock (wiConfigLock) {
                // While a load or parse error is flagged, no rebuild is tried and null is returned
                // until trustedReloadConfiguration clears the flags.
                if (wiConfig == null && !IsConfigurationBroken()) {
                    wiConfig = BuildWiConfig();
                }
            }

			// Can be null when the configuration is flagged broken.
			return wiConfig;
		}

        /// <summary>
        /// Failures never propagate: each is logged, sets a broken flag and gives null, so later
        /// callers get null without retrying.
        /// </summary>
        private WIConfiguration BuildWiConfig() {
            WIConfiguration cfg = null;
			try
			{
				cfg = ConfigurationParser.buildWIConfiguration(getConfigMap());
				// Set after parsing, so the provider's locale always overrides whatever the parser
				// produced.
				cfg.DefaultLocale = defaultLocale;
				WingPublicLogger.LogConfigurationReloaded();
			}
			catch (ConfigurationException ex)
			{
				WingPublicLogger.LogConfigurationParseError(ex);
				configBrokenParseError = true;
			}
			catch (IOException ex)
			{
				WingPublicLogger.LogConfigurationLoadError(ex);
				configBrokenLoadError = true;
			}
			catch (Exception ex)
			{
				WingPublicLogger.LogConfigurationLoadError(ex);
				configBrokenLoadError = true;
			}
            return cfg;
		}

		public String getConfigurationLocation()
		{
			return configurationLocation;
		}

        /**
		 * @return the folder that the configuration file lives in in this provider - corresponds to the configurationLocation of the
		 * configuration file, minus the filename itself.
		 */
       protected string getConfigurationFolder() 
       {
            // Keeps the trailing "/", e.g. "/Customer1/web.conf" gives "/Customer1/"; a bare file
            // name gives "".
            if (configurationLocation.IndexOf("/") >= 0) {
                return configurationLocation.Substring(0, configurationLocation.LastIndexOf("/") + 1);
            }
            return "";
        }

        /**
		 * Retrieves the server-side configuration for WI's use of PNA.
		 */
		public PNAConfiguration getPNAServerSideConfiguration()
		{
			if (!initialized)
			{
				throw new InvalidOperationException("setSiteInfo must be called first");
			}

            if (pnaConfig != null)
            {
                return pnaConfig;
            }
            lock (pnaConfigLock) {
                // Shares the broken flags with the WI configuration, so a failure in either build
                // blocks both until a reload.
                if (pnaConfig == null && !IsConfigurationBroken()) {
                    pnaConfig = BuildPnaConfig();
                }
            }
			return pnaConfig;
		}

        /// <summary>
        /// Unlike BuildWiConfig, only ConfigurationException and IOException are caught here; any
        /// other exception reaches the caller and sets no flag.
        /// </summary>
        private PNAConfiguration BuildPnaConfig() {
            PNAConfiguration cfg = null;
			try
			{
				cfg = ConfigurationParser.buildPNAConfiguration(getConfigMap());
				cfg.DefaultLocale = defaultLocale;
				WingPublicLogger.LogConfigurationReloaded();
			}
			catch (ConfigurationException ex)
			{
				WingPublicLogger.LogConfigurationParseError(ex);
				configBrokenParseError = true;
			}
			catch (IOException ex)
			{
				WingPublicLogger.LogConfigurationLoadError(ex);
				configBrokenLoadError = true;
			}
            return cfg;
		}

		public String getPNAClientSideConfiguration()
		{
			if (!initialized)
			{
				throw new InvalidOperationException("setSiteInfo must be called first");
			}

            if (pnaClientConfig != null)
            {
                return pnaClientConfig;
            }
            lock (pnaClientConfigLock) {
                if (pnaClientConfig == null && !IsConfigurationBroken()) {
                    // A read failure here also sets the shared load-error flag, which blocks every
                    // other lazy build until the next reload.
                    pnaClientConfig = ReadRawConfigFile(ConfigurationProviderConst.PNA_CLIENT_CONFIG);
                }
            }

			return pnaClientConfig;
		}

		public String getPNAClientSideConfigurationDTD()
		{
			if (!initialized)
			{
				throw new InvalidOperationException("setSiteInfo must be called first");
			}

            if (pnaClientConfigDtd != null)
            {
                return pnaClientConfigDtd;
            }
            lock (pnaClientConfigDtdLock) {
                if (pnaClientConfigDtd == null && !IsConfigurationBroken()) {
                    // The DTD is not cleared by trustedReloadConfiguration, so once read it stays
                    // cached for the life of the provider.
                    pnaClientConfigDtd = ReadRawConfigFile(ConfigurationProviderConst.PNA_CLIENT_DTD);
                }
            }
			return pnaClientConfigDtd;
		}

		/**
		 * Retrieves a configuration file as a raw XML String.
		 * 
		 * @param filename the base name of the configuration file
		 * 
		 * @return the contents of the specified configuration file
		 *
		 */
		private String ReadRawConfigFile(String filename) {
            // Stays null when the stream cannot be read, which the callers return as is.
            String rawConfig = null;
            
            try
            {
                using (Stream inputStream = getConfigStream(filename))
                {
                    using (MemoryStream outputStream = new MemoryStream())
                    {
                        // Read the entirety of the input stream and write it all to the
                        // output stream
                        Pipe(inputStream, outputStream);
                        // The bytes are decoded as UTF-8 whatever encoding the file declares.
                        rawConfig = Encoding.UTF8.GetString(
                            outputStream.ToArray());
                    }
                }
            }
            catch (IOException ex)
            {
                configBrokenLoadError = true;
                WingPublicLogger.LogConfigurationPnaLoadError(ex);
            }

            return rawConfig;
		}
            
		
		/**
		 * Gets a stream representing the indicated file.
		 * 
		 * @param filename the base name of the configuration file
		 * @return a {@link Stream} on success
		 * @throws IOException if a stream for the indicated file cannot be opened
		 */
		protected abstract Stream getConfigStream(String filename);

		/// <summary>
		/// Synchronized on the instance, like setSiteInfo, so a reload and the first initialization
		/// cannot overlap.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void trustedReloadConfiguration()
		{
			try
			{
				// ignore the call if a configuration provider is not yet fully initialized
				if(!initialized)
				{
					return;
				}

				// Cleared before the flags so the next getter rebuilds from the file;
				// pnaClientConfigDtd is kept.
				wiConfig = null;
				pnaConfig = null;
				pnaClientConfig = null;

                ClearConfigBrokenFlags();

				// Runs after the caches are cleared so the handler sees freshly built
				// configuration.
				reloadHandler.reloadConfiguration(this);
			}
			catch (Exception e)
			{
				// Any reload failure, including one from the handler, is only logged and not
				// rethrown.
				WingPublicLogger.LogConfigurationLoadError(e);
			}
		}

        private void ClearConfigBrokenFlags()
        {
            configBrokenLoadError = false;
            configBrokenParseError = false;
        }

        private bool IsConfigurationBroken()
        {
            return configBrokenLoadError || configBrokenParseError;
        }


        /// <summary>
        /// Only the first call has effect; baseSiteUrl and sitePath are not used by this method.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void setSiteInfo(String baseSiteUrl, String sitePath)
		{
            if (initialized) {
                return;
            }
            // Mark the configuration as initialized.
            initialized = true;
            // Doing this in a synchronized context ensures that the configuration is not
            // accessed until the reload handler is done with its initializations.
            reloadHandler.reloadConfiguration(this);
        } 

        /**
         * Gets the configuration properties as a {@link Dictionary}.
         * 
         * @return a {@link Dictionary} containing the configuration properties and values.
         * @throws IOException if there is a problem processing the configuration source file.
         */
        protected Dictionary<String, String> getConfigMap() {
            // Keys are upper-cased, so lookups must use upper-case names; the stream is disposed
            // with the reader.
            Dictionary<String, String> configProperties = new Dictionary<String, String>();
            using (StreamReader reader =
			    new StreamReader(getConfigStream(wiConfigurationFile), Encoding.UTF8)) {
                // Duplicates are only logged, not rejected; the last value in the file wins.
                HashSet<String> duplicateKeys = ParseProperties(reader, configProperties);

                if (duplicateKeys.Count > 0)
                {
                    WingPublicLogger.LogConfigurationDuplicateKeys(duplicateKeys);
                }
            }
            return configProperties;
        }
    
         public CultureInfo getDefaultLocale()
		{
			return defaultLocale;
		}

        /**
         * Writes all the data available on the input {@code Stream} to the
         * specified output {@code Stream}.
         * 
         * @param inputStream a {@code Stream} containing the source data to be
         * piped to the output {@code Stream}.
         * @param outputStream a {@code Stream} to which the contents of the 
         * input {@code Stream} will be written.
         * 
         * @throws IOException if a problem was encountered while reading from
         * the input {@code Stream} or writing to the output {@code Stream}.
         */
        static private void Pipe(Stream inputStream, Stream outputStream) {
            int bytesRead;
            byte[] buffer = new byte[4096];
            
            // Reads until Read returns 0, so a stream whose reads return short counts is still
            // copied whole.
            while ((bytesRead = inputStream.Read(buffer, 0, 4096)) > 0) {
                outputStream.Write(buffer, 0, bytesRead);
            }
        }

        /**
         * Parses the input file stream as a {@code Properties} file, loads the 
         * specified dictionary with the data, and returns any duplicate
         * keys.
         * 
         * @param reader - contains the configuration properties.
         * @param properties - dictionary for loading the file data.
         * 
         * @return HashSet of properties that have duplicate definitions within reader. 
         * 
         * @throws IOException if there is a problem processing the file.
         */

        private static HashSet<String> ParseProperties(TextReader reader,
                Dictionary<String, String> properties) {
            HashSet<String> duplicateKeys = new HashSet<String>();
            
            foreach (String line in GetTrimmedLines(reader).Where(
                (line) => !IgnoreLine(line))) {
                // Splits at the first "=", so values may contain "=", e.g. "a = b=c" gives key "A"
                // and value "b=c".
                int keyEnd = line.IndexOf('=');
                if (keyEnd < 0) {
                    // A non-comment line with no "=" fails the whole parse, which BuildWiConfig
                    // records as a load error.
                    throw new IOException("Invalid line found in input: " + line);
                }

                // Upper-cased with the invariant culture so case in the file does not matter and
                // results do not depend on the server locale.
                String key = line.Substring(0, keyEnd).Trim().ToUpperInvariant();

                if (properties.ContainsKey(key)) {
                    duplicateKeys.Add(key);
                }

                String val = line.Substring(keyEnd + 1).Trim();
                properties[key] = val;
            }

            return duplicateKeys;
        }

        private static IEnumerable<String> GetTrimmedLines(TextReader reader) {
            for(String line = reader.ReadLine(); line != null; line = reader.ReadLine()) {
                yield return line.Trim();
            }
        }
        
        /**
         * Determines if a line read in from a config file should be ignored when parsing
         * the data.
         * 
         * @param line - the {@code String} value that was read from the config file.
         * 
         * @return {@code true} if the input {@code String} should be ignored; {@code false} otherwise.
         */
        private static Boolean IgnoreLine(String line) {
            // Runs on trimmed lines, so indented "#" or "!" lines are also treated as comments.
            return Strings.IsEmptyOrWhitespace(line) || line.StartsWith("#") || line.StartsWith("!");
        }
	}
}
