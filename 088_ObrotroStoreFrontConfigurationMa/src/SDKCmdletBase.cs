namespace Obrotro.StoreFront.ConfigurationManager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;
    using Obrotro.StoreFront.ConfigurationManager.Properties;

    using Obrotro.StoreFrontConfiguration.Interfaces;
    using Obrotro.StoreFrontConfiguration.Metrics;

    using Obrotro.DeliveryServices.Framework.FeatureToggle;
    using Obrotro.DeliveryServices.Framework.Utilities;

    /// <summary>
    /// A base class for all commands
    /// </summary>
    public class SDKCmdletBase : DSCmdletBase
    {
        /// <summary>
        /// Gets or sets the framework management factory to use in this cmdlet
        /// </summary>
        private static IFrameworkManagementFactory FrameworkManagementFactory { get; set; }

        /// <summary>
        /// Contains the IIS utilities for finding IIS information
        /// </summary>
        private static Lazy35<IIISUtilities> iisUtilities;

        /// <summary>
        /// The logger to use
        /// </summary>
        private readonly Lazy35<SDKLogger> sdkLogger;

        /// <summary>
        /// The server info to know if we are on Cloud
        /// </summary>
        private static ServerInfo serverInfo;

        static SDKCmdletBase()
        {
            // Lazy creation delays the IIS admin check until a cmdlet actually needs IIS. The
            // instance is then shared by all cmdlets in the process.
            iisUtilities = new Lazy35<IIISUtilities>(() => new IISUtilities());
            FrameworkManagementFactory = new DefaultFrameworkManagementFactory();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SDKCmdletBase"/> class.
        /// </summary>
        public SDKCmdletBase()
        {
            // A new framework management object is created for each cmdlet instance. The factory
            // itself is shared.
            this.FrameworkManagement = FrameworkManagementFactory.Create();

            // This is lazy because ModuleName reads MyInvocation, which is only available once the
            // cmdlet is invoked, not in the constructor.
            this.sdkLogger = new Lazy35<SDKLogger>(() => new SDKLogger($"{this.ModuleName} Module"));

            // The static field is reassigned by every new cmdlet, so all instances share whichever
            // ServerInfo was created last.
            serverInfo = new ServerInfo();
        }

        /// <summary>
        /// Gets the name of the cmdlet being executed
        /// </summary>
        /// <remarks>
        /// If you want the full name with verb-noun rather than the suffix, use <c>MyInvocation.MyCommand.Name</c>
        /// </remarks>
        public string CmdletName
        {
            get
            {
                return MyInvocation.MyCommand.Name;
            }
        }

        /// <summary>
        /// Gets the name of the module the cmdlet belongs to.
        /// </summary>
        public string ModuleName
        {
            get
            {
                if (MyInvocation != null)
                {
                    return MyInvocation.MyCommand.ModuleName;
                }

                // This fallback name is used when there is no invocation context, for example when
                // the cmdlet is built outside the PowerShell pipeline.
                return "PowerShell SDK";
            }
        }

        /// <summary>
        /// Gets a value indicating whether this cmdlet is deployed in a cloud deployment
        /// </summary>
        protected bool CloudDeployment
        {
            get
            {
                return serverInfo.IsCloudServer;
            }
        }

        /// <summary>
        /// Gets the name of the feature toggle to disable / enable this cmdlet.
        /// </summary>
        protected virtual string CmdletToggleName
        {
            get
            {
                // Null means the cmdlet has no toggle and is always enabled.
                return null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this call to a cmdlet is simulated via what if to not make any changes.
        /// </summary>
        protected bool WhatIf
        {
            get
            {
                if (this.MyInvocation.BoundParameters.ContainsKey("WhatIf"))
                {
                    // This reads the bound switch instead of checking only that it is present, so
                    // -WhatIf:$false counts as false.
                    var whatIfValue = (SwitchParameter)this.MyInvocation.BoundParameters["WhatIf"];
                    return whatIfValue.ToBool();
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the IIS Manager
        /// </summary>
        protected static IIISUtilities IisUtilities
        {
            get
            {
                return iisUtilities.Value;
            }
        }

        /// <summary>
        /// Gets or sets the framework management.
        /// </summary>
        protected IFrameworkManagement FrameworkManagement;

        /// <summary>
        /// The state of the feature toggle to be used
        /// </summary>
        protected IFeatureToggleState ToggleState = new FeatureToggleState();

        /// <summary>
        /// Determines if the fiven parameter name is bound to this command in the contect of the current invocation
        /// </summary>
        /// <param name="parameterName">
        /// The parameter name to search for
        /// </param>
        /// <returns>
        /// A bools value true is the parameter was found.
        /// </returns>
        /// <remarks>
        /// Useful for determining the difference in the state of a parameter not being bound and being bound with a NULL value. 
        /// When we bind to a command with a NULL as a value for that parameter the parameter will still be in this list.
        /// </remarks>
        protected bool ParameterIsPresent(string parameterName)
        {
            // Parameter names are matched without regard to case, as in PowerShell.
            return this.MyInvocation.BoundParameters.Keys.Any(key => key.Equals(parameterName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Attempts to retrieve the parameter value of the given type from the passed in object, if not found, the current value is returened instead.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the parameter to get back
        /// </typeparam>
        /// <param name="parameterName">
        /// The parameter name to search for
        /// </param>
        /// <param name="parameterValue">
        /// The parameter value to use if that parameter was specified.
        /// </param>
        /// <param name="currentValue">
        /// The current value to use if the Parameter Name was not found.
        /// </param>
        /// <returns>
        /// The specified parameter value when available otherwise use the current value passed in as an override.
        /// </returns>
        protected T GetParameterValueOrDefault<T>(string parameterName, T parameterValue, T currentValue)
        {
            // A parameter that is passed explicitly as null still wins over the current value.
            return !this.ParameterIsPresent(parameterName) ? currentValue : parameterValue;
        }

        /// <summary>
        /// Sets a list Parameter with the parameter value passed in or with the current value if not found. This will overwrite the settings from the parameter value into the current list
        /// </summary>
        /// <typeparam name="T">
        /// The type of objects contained in the list
        /// </typeparam>
        /// <param name="parameterName">
        /// The parameter name to search for
        /// </param>
        /// <param name="parameterValue">
        /// The parameter value to use if that parameter was specified. The items will be added to the current value and to duplicates.
        /// </param>
        /// <param name="currentList">
        /// The current list to have the values added to
        /// </param>
        protected void SetListParameterOrDefault<T>(string parameterName, IList<T> parameterValue, List<T> currentList)
        {
            if (this.ParameterIsPresent(parameterName))
            {
                // The list is replaced, not merged. If the parameter is bound with null, AddRange
                // throws ArgumentNullException after the clear, leaving the list empty.
                currentList.Clear();
                currentList.AddRange(parameterValue);
            }
        }

        /// <summary>
        /// Logs an exception through the module logger
        /// </summary>
        /// <param name="ex">
        /// The exception to log
        /// </param>
        /// <param name="eventId">
        /// The unique event Id of the error.
        /// </param>
        /// <param name="categoryId">
        /// The category to log the event in.
        /// </param>
        /// <param name="isWarning">
        /// Is the exception a warning, in this case it will be logged as a warning.
        /// </param>
        protected void LogException(Exception ex, short eventId, short categoryId, bool isWarning = false)
        {
            // Each bound parameter is written as "-Name <Type> value" on its own line. A null
            // value shows as empty type and value.
            var bindingInformation = this.MyInvocation.BoundParameters.Aggregate(string.Empty, (current, param) => current + $"{Environment.NewLine}-{param.Key} <{param.Value?.GetType().Name}> {param.Value?.ToString()} ");

            var message = string.Format(Resources.CmdletException, this.CmdletName, bindingInformation);
            this.sdkLogger.Value.LogException(ex, eventId, categoryId, message, isWarning);
        }

        /// <summary>
        /// Logs an exception under the generic event id in the StoreFront administration category.
        /// </summary>
        protected void LogException(Exception ex)
        {
            this.LogException(ex, 1, 2852);
        }

        /// <summary>
        /// Called to check if feature toggling needs to take place
        /// </summary>
        protected override void BeginProcessing()
        {
            // Check if the command is disabled, if so throw a terminating error 
            if (!string.IsNullOrEmpty(this.CmdletToggleName) && !this.ToggleState.IsEnabled(this.CmdletToggleName))
            {
                // A disabled cmdlet stops before any processing, with a PermissionDenied category
                // and an empty error ID.
                this.ThrowTerminatingError(
                    new ErrorRecord(
                        new Exception(
                            string.Format(
                                Resources.CmdletToggledOff,
                                this.CmdletName)),
                        string.Empty,
                        ErrorCategory.PermissionDenied,
                        null));
            }
        }
    }
}
