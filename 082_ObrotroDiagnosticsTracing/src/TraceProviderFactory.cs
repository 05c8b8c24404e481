using System;
using System.Configuration;
namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// Handles the Creation of new <see cref="ITraceProvider"/> Instances
    /// by merging the settings defined by the Configuration App.Config File
    /// and the default Configuration for the default Configuration of tracing
    /// UseCase defined in the <see cref="TraceModuleInstaller"/>
    /// </summary>
    public static class TraceProviderFactory
    {
        /// <summary>
        /// Initialized from DefaultProviderType, so the starting value already depends on whether
        /// LogInstanceProvider is available when the class is first touched.
        /// </summary>
        private static string s_providerType = DefaultProviderType;

        /// <summary>
        /// Gets or sets the name of the default trace provider type to be instantiated
        /// (without the namespace in front) for a newly created module.
        /// Use "" for the <see cref="DefaultProviderType"/>. Use "CdfProvider" for <see cref="CdfProvider"/>.
        /// Use "LogInstanceProvider" for <see cref="LogInstanceProvider"/>.
        /// Use "ConsoleProvider" for <see cref="ConsoleProvider"/>.
        /// Use "LogFileProvider" for <see cref="LogFileProvider"/>.
        /// Use "CsvProvider" for <see cref="CsvProvider"/>.
        /// Use "SmsProvider" for <see cref="SmsProvider"/>.
        /// Use "OutputDebugStringProvider" for <see cref="OutputDebugStringProvider"/>.
        /// Use "NullProvider" for <see cref="NullProvider"/>.
        /// Otherwise, the assembly qualified type name with namespace.
        /// </summary>
        public static string ProviderType
        {
            get
            {
                return s_providerType;
            }
            set
            {
                // The comparison is against the raw value before correction, so assigning null or
                // "" again still runs CorrectProviderType and logs the change.
                if (value != s_providerType)
                {
                    // The stored value may differ from what was assigned: null, empty, or an
                    // unavailable LogInstanceProvider all turn into DefaultProviderType.
                    s_providerType = CorrectProviderType(value);
                    TraceModules.System.TraceInformation("TraceProviderFactory.ProviderType = \"{0}\"", s_providerType);
                }
            }
        }

        private static string CorrectProviderType(string value)
        {
            //
            // Fall back to the default provider type if the value is empty or not available ...
            //
            if (string.IsNullOrEmpty(value))
            {
                return DefaultProviderType;
            }

            // Both the short name and an assembly qualified name beginning with the full type name
            // followed by a comma count as LogInstanceProvider. Ordinal matching means a different
            // casing is passed through unchanged.
            if (value == typeof(LogInstanceProvider).Name || value.StartsWith(typeof(LogInstanceProvider).FullName + ",", StringComparison.Ordinal))
            {
                if (!LogInstanceProvider.IsAvailable)
                {
                    // An unavailable LogInstanceProvider falls back to the default instead of
                    // failing when the instance is created. Any other unknown name is returned as
                    // given and is only rejected later, by CreateProviderFromTypeString.
                    return DefaultProviderType;
                }
            }

            return value;
        }

        /// <summary>
        /// The default <see cref="ProviderType"/> setting.
        /// <code>LogInstanceProvider</code> if it is available, otherwise <code>CdfProvider</code>.
        /// </summary>
        public static string DefaultProviderType
        {
            get
            {
                // This is evaluated on every read, so the answer follows the current IsAvailable
                // state rather than a value cached at startup.
                if (!LogInstanceProvider.IsAvailable)
                {
                    return typeof(CdfProvider).Name;
                }
                return typeof(LogInstanceProvider).Name;
            }
        }

        private static TraceCategoryIds s_categoryFilter = DefaultCategoryFilter;

        /// <summary>
        /// The default <see cref="CategoryFilter"/> setting.
        /// <code>TraceCategoryIds.All</code>
        /// </summary>
        public const TraceCategoryIds DefaultCategoryFilter = TraceCategoryIds.All;

        /// <summary>
        /// Gets or sets an initial whole trace category filter (bit map) to be inherited by a newly created trace provider.
        /// </summary>
        public static TraceCategoryIds CategoryFilter
        {
            get
            {
                return s_categoryFilter;
            }
            set
            {
                s_categoryFilter = value;
            }
        }

        private static string s_appSettingsPrefix = DefaultAppSettingsPrefix;

        /// <summary>
        /// The default <see cref="AppSettingsPrefix"/> setting.
        /// <code>""</code>
        /// </summary>
        public const string DefaultAppSettingsPrefix = "";

        /// <summary>
        /// Gets or sets an optional App settings prefix.
        /// Use "MyPrefix" to prefix stored in AppSettings like "TraceProvider.Type" with this prefix so the net result of
        /// ConfigurationManager.AppSettings["TraceProvider.Type"] as made by default will become:
        /// ConfigurationManager.AppSettings["MyPrefix.TraceProvider.Type"].
        /// </summary>
        public static string AppSettingsPrefix
        {
            get
            {
                return s_appSettingsPrefix;
            }
            set
            {
                // Spaces and dots are trimmed from both ends, so exactly one separator dot is
                // added. For example, " MyPrefix. " becomes "MyPrefix." and "..." becomes "".
                string trimmed = value == null ? "" : value.Trim(new char[] { ' ', '.' });
                // Every key builder concatenates this prefix directly before "TraceProvider.", so
                // the value must be either empty or end with a dot.
                s_appSettingsPrefix = trimmed.Length > 0 ? (trimmed + ".") : "";
            }
        }

        private static bool s_throwEnabled = DefaultThrowEnabled;

        /// <summary>
        /// The default <see cref="ThrowEnabled"/> setting.
        /// <code>false</code>
        /// </summary>
        public const bool DefaultThrowEnabled = false;

        /// <summary>
        /// Gets or sets [optionally] enables exceptions to be thrown when certain App.Config errors are detected.
        /// False is the default. True is a good idea in test systems only.
        /// </summary>
        public static bool ThrowEnabled
        {
            get
            {
                return s_throwEnabled;
            }
            set
            {
                s_throwEnabled = value;
            }
        }

        private static SettingInterceptor s_settingInterceptor = DefaultSettingInterceptor;

        /// <summary>
        /// Gets the default setting interceptor which is a NOP, returns the original value unchanged.
        /// </summary>
        public static SettingInterceptor DefaultSettingInterceptor
        {
            get
            {
                // A new lambda is returned on each read, so two reads are not reference-equal.
                return (context, key, value) => value;
            }
        }

        /// <summary>
        /// Gets or sets the global setting getter interceptor, the default is the <see cref="DefaultSettingInterceptor"/>.
        /// If <see cref="SettingInterceptor"/> is set to null, <see cref="DefaultSettingInterceptor"/> will be used.
        /// The interceptor is applied to every setting read by a newly created <see cref="ITraceProvider"/>
        /// unless a setting interceptor is passed to <see cref="CreateProvider(string, string, InitCategoryFilter, ChangeCategoryFilter, Configuration, SettingInterceptor, string)"/>.
        /// It receives the key and the value as read from the configuration and returns the value to be used,
        /// so it can override app.config settings.
        /// </summary>
        public static SettingInterceptor SettingInterceptor
        {
            get
            {
                return s_settingInterceptor;
            }
            set
            {
                // Null is replaced by the pass-through interceptor, so s_settingInterceptor is
                // never null when CreateProvider invokes it.
                s_settingInterceptor = value ?? DefaultSettingInterceptor;
            }
        }

        /// <summary>
        /// The default <see cref="ExternalProviderLoadingAllowed"/> setting.
        /// <code>True</code>
        /// </summary>
        public const bool DefaultExternalProviderLoadingAllowed = true;

        private static bool s_externalProviderLoadingAllowed = DefaultExternalProviderLoadingAllowed;

        /// <summary>
        /// Gets or sets a global flag to enable or disable dynamic loading of possibly external provider types.<br/>
        /// Default: External Provider loading is <code>true</code>, meaning: enabled.<br/>
        /// When enabled, a provider type string containing a comma (an assembly qualified type name) is passed to the
        /// <see cref="ExternalProviderLoader"/>.<br/>
        /// Otherwise only the built-in Providers ("CdfProvider", "LogInstanceProvider", "ConsoleProvider", "LogFileProvider", "CsvProvider", "SmsProvider", "OutputDebugStringProvider", "NullProvider") can be loaded.
        /// </summary>
        public static bool ExternalProviderLoadingAllowed
        {
            get
            {
                return s_externalProviderLoadingAllowed;
            }
            set
            {
                s_externalProviderLoadingAllowed = value;
            }
        }

        private static ExternalProviderLoader s_externalProviderLoader = DefaultExternalProviderLoader;

        /// <summary>
        /// Gets the default external provider loader, which loads the given type and creates an instance of it
        /// passing the module name.
        /// </summary>
        public static ExternalProviderLoader DefaultExternalProviderLoader
        {
            get
            {
                // The type string is resolved with Type.GetType, so it needs an assembly qualified
                // name unless the type lives in the calling or core assembly.
                return (string providerTypeString, string moduleName) =>
                {
                    Type providerType = Type.GetType(providerTypeString);//throws ArgumentNullException, TypeLoadException
                    if (providerType == null)
                    {
                        string message = string.Format(null, "Invalid provider type string \"{0}\" configured for module \"{1}\"", providerTypeString, moduleName);
                        // Type.GetType returns null instead of throwing when the type is not
                        // found. This check turns that case into a TypeLoadException that names
                        // the module.
                        throw new TypeLoadException(message);
                    }
                    // The provider type must have a public constructor that takes a single
                    // module-name string, and it must implement ITraceProvider, or the cast fails.
                    return (ITraceProvider)Activator.CreateInstance(providerType, new string[] { moduleName });//throws MemberAccessException
                };
            }
        }

        /// <summary>
        /// Gets or sets the ExternalProviderLoader, used if <see cref="ExternalProviderLoadingAllowed"/> is <code>True</code>.
        /// For example: one can set a different loader to improve security, so that only providers of a certain type known
        /// or approved for productive environments can be loaded.<br/>
        /// A custom loader can fall back to the default behaviour by calling <see cref="DefaultExternalProviderLoader"/>.<br/>
        /// If set to null, <see cref="DefaultExternalProviderLoader"/> will be used.
        /// The setting of ExternalProviderLoader is global.
        /// </summary>
        public static ExternalProviderLoader ExternalProviderLoader
        {
            get
            {
                return s_externalProviderLoader;
            }
            set
            {
                // Null restores the default loader, so CreateProviderFromTypeString can call
                // s_externalProviderLoader without a null check.
                s_externalProviderLoader = value ?? DefaultExternalProviderLoader;
            }
        }

        private static bool s_traceSourceOverrideEnabled = DefaultTraceSourceOverrideAllowed;

        /// <summary>
        /// The default <see cref="TraceSourceOverrideAllowed"/> setting.
        /// <code>False</code>
        /// </summary>
        public const bool DefaultTraceSourceOverrideAllowed = false;

        /// <summary>
        /// Gets or sets a global flag to enable or disable overriding provider types by trace sources of the same module
        /// bound to trace listeners.<br/>
        /// Default: TraceSource overriding is <code>false</code>, meaning: disabled.
        /// </summary>
        public static bool TraceSourceOverrideAllowed
        {
            get
            {
                return s_traceSourceOverrideEnabled;
            }
            set
            {
                s_traceSourceOverrideEnabled = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="TraceModuleAttribute"/> of a Tracing module, as set on the type of a
        /// <see cref="TraceModuleInstaller"/>.
        /// </summary>
        /// <param name="traceModuleInstallerType">type of trace module installer</param>
        /// <returns>A TraceModuleAttribute instance which exposes the module name and module GUID</returns>
        /// <exception cref="System.ArgumentNullException">The parameter <code>traceModuleInstallerType</code> is <code>null</code></exception>
        /// <exception cref="System.InvalidOperationException">The custom attribute is not found</exception>
        public static TraceModuleAttribute GetTraceModuleAttribute(Type traceModuleInstallerType)
        {
            if (traceModuleInstallerType == null)
            {
                throw new ArgumentNullException("traceModuleInstallerType");
            }
            object[] attributes = traceModuleInstallerType.GetCustomAttributes(typeof(TraceModuleAttribute), false);
            // The search uses inherit = false, so an attribute declared only on a base installer
            // type is not found.
            if (attributes == null || attributes.Length == 0)
            {
                string message = string.Format(null, "CDF module type: {0} should be marked with [TraceModuleAttribute(...)]", traceModuleInstallerType.FullName);
                throw new InvalidOperationException(message);
            }
            // Only the first attribute is used if several are present.
            return (TraceModuleAttribute)attributes[0];
        }

        /// <summary>
        /// Creates a new <see cref="ITraceProvider"/> instance for diagnostics and tracing.<br/>
        /// Merges App.config settings into a new provider instance: App.config file for the process is <code>ConfigurationManager.AppSettings</code>, standard .NET environment.<br/>
        /// Tracing parameters from App.config settings will override the tracing parameters defined by the
        /// <paramref name="traceModuleInstallerType"/> which is derived from <see cref="TraceModuleInstaller"/>.
        /// </summary>
        /// <param name="traceModuleInstallerType">The <see cref="Type"/> of the <see cref="TraceModuleInstaller"/> whose <see cref="TraceModuleAttribute"/> supplies module name and module GUID.</param>
        /// <param name="initCategoryFilter">An initialization function to set tracing categories of a <see cref="ITraceProvider"/> instance before tracing and logging calls can occur</param>
        /// <param name="changeCategoryFilter">A function to be called when tracing categories have been changed in the <see cref="ITraceProvider"/> instance</param>
        /// <param name="configuration">Optional configuration to be read as AppSettings, default is <code>null</code></param>
        /// <param name="settingInterceptor">Optional setting interceptor (could be a Lambda expression), otherwise <see cref="TraceProviderFactory.SettingInterceptor"/> is used</param>
        /// <param name="providerTypeName">Optional fully qualified trace provider type name of the <see cref="ITraceProvider"/> to be instantiated, default is <code>null</code></param>
        /// <returns>A new provider instance or the instance already available for the module of type <see cref="CtxTraceListener"/></returns>
        /// <exception cref="System.ArgumentNullException">The parameter <code>traceModuleInstallerType</code> is <code>null</code></exception>
        /// <exception cref="System.InvalidOperationException">Custom attribute with module tracing information such as ModuleName is not available</exception>
        /// <exception cref="System.Configuration.ConfigurationErrorsException">If proper config setting does not exist</exception>
        /// <exception cref="System.ArgumentException">Given invalid argument</exception>
        public static ITraceProvider CreateProvider(Type traceModuleInstallerType, InitCategoryFilter initCategoryFilter, ChangeCategoryFilter changeCategoryFilter, Configuration configuration = null, SettingInterceptor settingInterceptor = null, string providerTypeName = null)
        {
            // Throws before any settings are read if the installer type is null or carries no
            // attribute.
            var attribute = GetTraceModuleAttribute(traceModuleInstallerType);
            return CreateProvider(attribute.ModuleName, attribute.ModuleGuid, initCategoryFilter, changeCategoryFilter, configuration, settingInterceptor, providerTypeName);
        }

        /// <summary>
        /// Creates a new <see cref="ITraceProvider"/> instance by specific moduleName and guid without traceModuleInstallerType.<br/>
        /// Merges App.config settings into a new provider instance: App.config file for the process is <code>ConfigurationManager.AppSettings</code>, standard .NET environment.
        /// </summary>
        /// <param name="moduleName">Name of the module, mandatory and cannot be null</param>
        /// <param name="moduleGuid">GUID of the module, optional; generated from the module name if not given</param>
        /// <param name="initCategoryFilter">An initialization function to set tracing categories of a <see cref="ITraceProvider"/> instance before tracing and logging calls can occur</param>
        /// <param name="changeCategoryFilter">A function to be called when tracing categories have been changed in the <see cref="ITraceProvider"/> instance</param>
        /// <param name="configuration">Optional configuration to be read as AppSettings, default is <code>null</code></param>
        /// <param name="settingInterceptor">Optional setting interceptor (could be a Lambda expression), otherwise TraceProviderFactory.SettingInterceptor is used</param>
        /// <param name="providerTypeName">fully qualified trace provider type name of the <see cref="ITraceProvider"/> to be instantiated</param>
        /// <returns>A new provider instance</returns>
        /// <exception cref="System.ArgumentNullException">If the parameter moduleName is <code>null</code> or empty</exception>
        /// <exception cref="System.Configuration.ConfigurationErrorsException">If proper config setting does not exist</exception>
        /// <exception cref="System.ArgumentException">If argument is not suitable</exception>
        public static ITraceProvider CreateProvider(string moduleName, string moduleGuid, InitCategoryFilter initCategoryFilter, ChangeCategoryFilter changeCategoryFilter, Configuration configuration = null, SettingInterceptor settingInterceptor = null, string providerTypeName = null)
        {
            //
            // Sanity check - stop immediately when something is wrong
            //
            if (moduleName == null)
            {
                throw new ArgumentNullException("moduleName");
            }

            // Whitespace around the name is removed first, so a name made only of blanks is
            // rejected just like an empty one.
            moduleName = moduleName.Trim();

            if (moduleName.Length == 0)
            {
                throw new ArgumentNullException("moduleName");
            }

            if (String.IsNullOrEmpty(moduleGuid))
            {
                // A missing GUID is derived from the trimmed module name, so the same name gives
                // the same GUID on every run.
                moduleGuid = Rfc4122.GenerateGuidFromName(moduleName).ToString();
            }

            SettingGetter settingGetter;
            if (configuration != null)
            {
                // The setting getters are layered innermost first: the raw source, then the module
                // GUID override, then the optional provider type override, and finally the
                // interceptor. The interceptor therefore also sees the hardwired GUID and type
                // values.
                settingGetter = GetHardwiredModuleGuidSettingGetter(moduleGuid, (context, key) =>
                {
                    KeyValueConfigurationElement item = configuration.AppSettings.Settings[key];
                    // A key missing from the supplied configuration yields null rather than
                    // throwing, which lets the module-specific lookup fall back to the global key.
                    return item == null ? null : item.Value;
                });
            }
            else
            {
                settingGetter = GetHardwiredModuleGuidSettingGetter(moduleGuid, (context, key) => ConfigurationManager.AppSettings[key]);
            }

            if (providerTypeName != null)
            {
                settingGetter = GetHardwiredProviderTypeSettingGetter(providerTypeName, settingGetter);
            }

            if (settingInterceptor != null)
            {
                settingGetter = GetInterceptedSettingGetter(settingGetter, settingInterceptor);
            }
            else
            {
                // With no interceptor passed in, the global interceptor is captured now, so
                // changing SettingInterceptor later does not affect this provider.
                settingGetter = GetInterceptedSettingGetter(settingGetter, s_settingInterceptor);
            }

            return InternalCreateProvider(moduleName, moduleGuid, initCategoryFilter, changeCategoryFilter, settingGetter, configuration);
        }

        /// <summary>
        /// Creates a new <see cref="ITraceProvider"/> instance based on a given SettingGetter implementation, instead of merging <code>Configuration.AppSettings</code> (App.config, process), this method uses the settings (key-value pairs) as supplied by the caller.<br/>
        /// Tracing parameters from the "settings" will override the tracing parameters defined by the <paramref name="traceModuleInstallerType"/> which is derived from <see cref="TraceModuleInstaller"/>.
        /// </summary>
        /// <param name="traceModuleInstallerType">The type of the <see cref="TraceModuleInstaller"/> whose <see cref="TraceModuleAttribute"/> supplies module name and module GUID.</param>
        /// <param name="initCategoryFilter">An initialization function to set tracing categories of a <see cref="ITraceProvider"/> instance before tracing and logging calls can occur</param>
        /// <param name="changeCategoryFilter">A function to be called when tracing categories have been changed in the <see cref="ITraceProvider"/> instance</param>
        /// <param name="settingGetter">A setting getter to be called when creation and initialization of tracing capabilities of the <see cref="ITraceProvider"/> instance with all options</param>
        /// <returns>A new provider instance</returns>
        /// <exception cref="System.ArgumentNullException">The parameter <code>traceModuleInstallerType</code> is <code>null</code></exception>
        /// <exception cref="System.InvalidOperationException">Custom attribute with module tracing information such as ModuleName is not available</exception>
        /// <exception cref="System.Configuration.ConfigurationErrorsException">If proper config setting does not exist</exception>
        /// <exception cref="System.ArgumentException">If argument is not suitable</exception>
        public static ITraceProvider CreateProvider(Type traceModuleInstallerType, InitCategoryFilter initCategoryFilter, ChangeCategoryFilter changeCategoryFilter, SettingGetter settingGetter)
        {
            var attribute = GetTraceModuleAttribute(traceModuleInstallerType);
            return CreateProvider(attribute.ModuleName, attribute.ModuleGuid, initCategoryFilter, changeCategoryFilter, settingGetter);
        }

        /// <summary>
        /// Creates a new <see cref="ITraceProvider"/> instance based on a given SettingGetter implementation - instead of reading the <code>Configuration.AppSettings</code> (App.config, process) this method uses the settings (key-value pairs) as supplied by the caller.
        /// </summary>
        /// <remarks>This variant should only be used in special cases, where settings are not retrieved from configure files but queried or otherwise generated. Specifically, please use <see cref="TraceProviderFactory.CreateProvider(Type, InitCategoryFilter, ChangeCategoryFilter, Configuration, SettingInterceptor, string)"/> when using App.config (AppSettings) settings.
        /// </remarks>
        /// <param name="moduleName">Name of the module</param>
        /// <param name="moduleGuid">Guid of the module</param>
        /// <param name="initCategoryFilter">An initialization function to set tracing categories of a <see cref="ITraceProvider"/> instance before tracing and logging calls can occur</param>
        /// <param name="changeCategoryFilter">A function to be called when tracing categories have been changed in the <see cref="ITraceProvider"/> instance</param>
        /// <param name="settingGetter">A setting getter interface to help with specifind trace settings for module</param>
        /// <returns>A new provider instance</returns>
        public static ITraceProvider CreateProvider(string moduleName, string moduleGuid, InitCategoryFilter initCategoryFilter, ChangeCategoryFilter changeCategoryFilter, SettingGetter settingGetter)
        {
            // This overload trims nothing, generates no GUID and applies no interceptor. It also
            // passes null where a null settingGetter reaches the inner call unchecked.
            return InternalCreateProvider(
                moduleName,
                moduleGuid,
                initCategoryFilter,
                changeCategoryFilter,
                GetHardwiredModuleGuidSettingGetter(moduleGuid, settingGetter),
                null);
        }

        private static ITraceProvider InternalCreateProvider(string moduleName, string moduleGuid, InitCategoryFilter initCategoryFilter, ChangeCategoryFilter changeCategoryFilter, SettingGetter interceptedSettingGetter, Configuration configuration)
        {
            //
            // Reuse the trace listener instance already registered for this module
            //
            CtxTraceListener existingListener;
            // If a listener is already registered under this module name, it is returned as is.
            // Nothing below runs for it: no settings are read, no category filter is initialized
            // and no callback is set.
            if (CtxTraceListener.LookupInstance(moduleName, out existingListener))
            {
                return (ITraceProvider)existingListener;
            }

            ITraceProvider provider = null;
            // The NullProvider serves two purposes. It supplies context.Provider.ModuleName, so
            // module-specific keys can be built before the real provider exists, and it is the
            // fallback returned when creation fails.
            ITraceProvider nullProvider = new NullProvider(moduleName, moduleGuid);
            SettingGetterContext context = new SettingGetterContext { Configuration = configuration, Provider = nullProvider };

            if (s_traceSourceOverrideEnabled)
            {
                // This key is read without GetAttributeSettingGetter, so it is looked up literally
                // as "TraceSourceOverrideEnabled", with no prefix and no module.
                string overrideEnabled = interceptedSettingGetter(context, "TraceSourceOverrideEnabled");
                // Only an explicit "false" (in any casing) disables the override. A missing value
                // or any other text enables it.
                if (overrideEnabled == null || !overrideEnabled.Equals(bool.FalseString, StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        TraceSourceProvider traceSourceProvider = new TraceSourceProvider(moduleName);
                        // A trace source whose switch is Off is passed over and the configured
                        // provider type is used instead. Any exception while building it is
                        // swallowed for the same reason.
                        if (traceSourceProvider.Switch.Level != System.Diagnostics.SourceLevels.Off)
                        {
                            provider = traceSourceProvider;
                            foreach (System.Diagnostics.TraceListener listener in traceSourceProvider.Listeners)
                            {
                                CtxTraceListener galretiaListener = listener as CtxTraceListener;
                                if (galretiaListener != null)
                                {
                                    galretiaListener.SetChangeCategoryFilterCallback(changeCategoryFilter);
                                }
                            }
                            // Returning here skips category filter initialization and
                            // InMemoryTracing registration.
                            return provider;
                        }
                    }
                    catch
                    {
                        // continue with the configured provider type
                    }
                }
            }

            // All later keys get module-then-global fallback. For example, "Type" for module
            // "Connectivity" tries "TraceProvider.Connectivity.Type" first, then
            // "TraceProvider.Type".
            SettingGetter settingGetter = GetAttributeSettingGetter(interceptedSettingGetter);
            try
            {
                string providerType = settingGetter(context, "Type");
                if (!string.IsNullOrEmpty(providerType))
                {
                    // A configured type is normalized the same way as ProviderType, so an
                    // unavailable LogInstanceProvider falls back to the default here as well.
                    provider = CreateProviderFromTypeString(CorrectProviderType(providerType), moduleName);
                    if (provider != null)
                    {
                        // Once the real provider exists, later key lookups use its ModuleName
                        // instead of the NullProvider's.
                        context.Provider = provider;
                    }
                }
            }
            catch (Exception ex)
            {
                TraceModules.System.TraceError(ex.ToString());
                // When throwing is disabled, a bad Type setting is only logged, and the code falls
                // through to the global s_providerType.
                if (s_throwEnabled)
                {
                    throw;
                }
            }

            try
            {
                // The in-memory module is excluded from category filter initialization.
                if (moduleName != "Diagnostics.Tracing.InMemory")
                {
                    string categoryFilterSetting = settingGetter(context, "CategoryFilter");
                    if (string.IsNullOrEmpty(categoryFilterSetting))
                    {
                        // With no CategoryFilter setting, the global CategoryFilter value at
                        // creation time is used.
                        initCategoryFilter(s_categoryFilter);
                    }
                    else
                    {
                        TraceCategoryIds categoryFilter = TraceCategoryIds.All;
                        bool parsed = false;
                        try
                        {
                            // Enum.Parse accepts names, comma-separated flag lists such as "Error,
                            // Warning", and numeric text. The int.Parse step below is therefore a
                            // second attempt at the same text.
                            categoryFilter = (TraceCategoryIds)Enum.Parse(typeof(TraceCategoryIds), categoryFilterSetting);
                            parsed = true;
                        }
                        catch
                        {
                        }
                        if (!parsed)
                        {
                            try
                            {
                                categoryFilter = (TraceCategoryIds)int.Parse(categoryFilterSetting, null);
                                parsed = true;
                            }
                            catch
                            {
                            }
                        }
                        if (!parsed && s_throwEnabled)
                        {
                            throw new ConfigurationErrorsException(string.Format(null, "Unable to parse CategoryFilter from \"{0}\" for module \"{1}\"", categoryFilterSetting, moduleName));
                        }
                        // An unparsable value without throwing enables every bit (-1) rather than
                        // falling back to the global filter.
                        initCategoryFilter(parsed ? categoryFilter : (TraceCategoryIds)(-1));
                    }
                }

                if (provider == null)
                {
                    // An invalid global s_providerType throws here, and the catch below then
                    // returns the NullProvider.
                    provider = CreateProviderFromTypeString(s_providerType, moduleName);
                    context.Provider = provider;
                }

                CtxTraceListener galretiaProvider = provider as CtxTraceListener;
                if (galretiaProvider != null)
                {
                    galretiaProvider.SetChangeCategoryFilterCallback(changeCategoryFilter);
                    // InitializeProvider can return a different listener. In that case the
                    // replacement gets the callback, is initialized with the same settings, and
                    // becomes the returned provider.
                    CtxTraceListener initializedProvider = galretiaProvider.InitializeProvider(settingGetter, false);
                    if (!object.ReferenceEquals(initializedProvider, galretiaProvider))
                    {
                        initializedProvider.SetChangeCategoryFilterCallback(changeCategoryFilter);
                        initializedProvider.InitializeProvider(settingGetter, false);
                        provider = (ITraceProvider)initializedProvider;
                    }
                    // Only providers derived from CtxTraceListener are registered with
                    // InMemoryTracing.
                    InMemoryTracing.InitTraceProvider(provider);
                }
            }
            catch (Exception ex)
            {
                TraceModules.System.TraceError(ex.ToString());
                // Any failure after the type step, including errors from the init callback, leaves
                // the caller with the NullProvider unless throwing is enabled.
                provider = nullProvider;
                if (s_throwEnabled)
                {
                    throw;
                }
            }
            return provider;
        }

        /// <summary>
        /// The GetAttributeSettingGetter returns a decorated setting getter with module-specific prefixing and default behavior.
        /// For example, if the provider's module name is "Connectivity" and App.config would contain the key
        /// TraceProvider.Connectivity.CategoryFilter=Error, the given settingGetter would fetch
        /// TraceProvider.Connectivity.CategoryFilter first. If this setting does not exist,
        /// TraceProvider.CategoryFilter is used. Note, since this is an internal method, the settingGetter
        /// parameter is mandatory.
        /// </summary>
        internal static SettingGetter GetAttributeSettingGetter(SettingGetter settingGetter)
        {
            return (context, key) =>
            {
                //
                // First try a module-specific provider setting.
                // E.g., read the ModuleName of the ITraceProvider instance,
                // if it exists prefix "TraceProvider." to the key of the setting value
                //
                string paramKey;
                // Without a provider or module name, only the global key is tried.
                if (context.Provider != null && context.Provider.ModuleName != null)
                {
                    paramKey = s_appSettingsPrefix + "TraceProvider." + context.Provider.ModuleName + "." + key;
                    string value = settingGetter(context, paramKey);
                    // A null value means "not set" and leads to the global key. An empty string
                    // counts as set and is returned.
                    if (value != null)
                    {
                        return value;
                    }
                }

                //
                // Fallback to using a non-named module, global default TraceProvider.XXX setting.
                //
                paramKey = s_appSettingsPrefix + "TraceProvider." + key;
                return settingGetter(context, paramKey);
            };
        }

        /// <summary>
        /// Returns a decorated setting getter that answers the <code>moduleGuid</code> setting with the hardwired
        /// <paramref name="moduleGuid"/> instead of something further down in the setting getter chain.
        /// The module-specific key is used when a module GUID and a provider are given, otherwise the global key.
        /// </summary>
        internal static SettingGetter GetHardwiredModuleGuidSettingGetter(string moduleGuid, SettingGetter settingGetter)
        {
            return (context, key) =>
            {
                string key_moduleGuid;
                // Before any provider exists, only the global moduleGuid key is intercepted. With
                // a provider, only the module-specific key is intercepted, so the global key then
                // reaches the inner getter.
                if (moduleGuid != null && context.Provider != null)
                {
                    key_moduleGuid = s_appSettingsPrefix + "TraceProvider." + context.Provider.ModuleName + ".moduleGuid";
                }
                else
                {
                    key_moduleGuid = s_appSettingsPrefix + "TraceProvider.moduleGuid";
                }

                // Key matching ignores case, the same as AppSettings lookup.
                if (key.Equals(key_moduleGuid, StringComparison.OrdinalIgnoreCase))
                {
                    return moduleGuid;
                }

                return settingGetter(context, key);
            };
        }

        /// <summary>
        /// Redirects the <code>*Type</code> setting(s) to a given, hardwired <code>providerTypeName</code>...<br/>
        /// Returns a decorated setting getter that reads all settings through the given setting getter, but returns the
        /// hardwired <paramref name="providerTypeName"/> for the provider type setting instead of something
        /// further down in the setting getter chain...
        /// </summary>
        internal static SettingGetter GetHardwiredProviderTypeSettingGetter(string providerTypeName, SettingGetter settingGetter)
        {
            return (context, key) =>
            {
                //
                // Check for kind of app.config hardwiring of a specific/named "provider type(s)" ...
                //
                if (providerTypeName != null)
                {
                    string key_type;
                    if (context.Provider != null && context.Provider.ModuleName != null)
                    {
                        key_type = s_appSettingsPrefix + "TraceProvider." + context.Provider.ModuleName + ".Type";
                    }
                    else
                    {
                        key_type = s_appSettingsPrefix + "TraceProvider.Type";
                    }
                    // Both the module-specific and the global Type key are answered with the
                    // hardwired name, depending on the context, so the fallback in
                    // GetAttributeSettingGetter never reaches the configuration.
                    if (key.Equals(key_type, StringComparison.OrdinalIgnoreCase))
                    {
                        return providerTypeName;
                    }
                }

                return settingGetter(context, key);
            };
        }

        /// <summary>
        /// Wraps a setting getter so that every value it reads is passed through the given setting interceptor,
        /// which may return a different value.
        /// Sequence: Outer (intercepted) -> Inner (raw) -> values...
        /// </summary>
        internal static SettingGetter GetInterceptedSettingGetter(SettingGetter settingGetter, SettingInterceptor settingInterceptor)
        {
            return (context, key) =>
            {
                string value = settingGetter(context, key);
                // The interceptor also receives null for missing keys and can supply a value for
                // them.
                return settingInterceptor(context, key, value);
            };
        }

        private static ITraceProvider CreateProviderFromTypeString(string providerTypeString, string moduleName)
        {
            // Any comma marks an assembly qualified name. When external loading is disabled, such
            // a string fails the built-in match below and throws ArgumentException.
            if (s_externalProviderLoadingAllowed && providerTypeString.Contains(","))
            {
                return s_externalProviderLoader(providerTypeString, moduleName);
            }

            Type[] builtinTypes =
                new[]
                {
                    typeof(CdfProvider),
                    typeof(LogInstanceProvider),
                    typeof(ConsoleProvider),
                    typeof(LogFileProvider),
                    typeof(CsvProvider),
                    typeof(SmsProvider),
                    typeof(OutputDebugStringProvider),
                    typeof(NullProvider)
                };
            foreach (Type providerType in builtinTypes)
            {
                // Matching is case-sensitive and accepts either the short name or the
                // namespace-qualified name.
                if (providerType.Name == providerTypeString || providerType.FullName == providerTypeString)
                {
                    return (ITraceProvider)Activator.CreateInstance(providerType, new string[] { moduleName });
                }
            }

            string message = string.Format(null, "Invalid provider type string \"{0}\" configured for module \"{1}\"", providerTypeString, moduleName);
            // This is thrown inside the callers' try blocks, so it is logged and replaced by a
            // fallback unless ThrowEnabled is set.
            throw new ArgumentException(message);
        }
    }
}
