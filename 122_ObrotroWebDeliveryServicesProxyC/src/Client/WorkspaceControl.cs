/*
 * Maps the workspaceControl element to the ReceiverForWeb WorkspaceControl model and back. Four
 * settings are booleans copied unchanged. LogoffAction is a LogoffAction enum in the model but
 * lower-case text in the configuration, so Set writes the enum's name in lower case and Get parses
 * that text back through EnumParser.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    public class WorkspaceControl : ConfigurationElement, IConfigManagement
    {
        private const string EnabledAttribute = "enabled";
        private const string AutoReconnectAtLogonAttribute = "autoReconnectAtLogon";
        private const string LogoffActionAttribute = "logoffAction";
        private const string ShowReconnectButtonAttribute = "showReconnectButton";
        private const string ShowDisconnectButtonAttribute = "showDisconnectButton";


        /// <summary>
        /// All five attributes are required and declare no DefaultValue.
        /// </summary>
        [ConfigurationProperty(EnabledAttribute, IsRequired = true, IsKey = false)]
        public bool Enabled
        {
            get { return (bool) this[EnabledAttribute]; }
            set { this[EnabledAttribute] = value; }
        }

        /// <summary>
        /// The property is spelled AutoreconnectAtLogon, while the model uses AutoReconnectAtLogon.
        /// </summary>
        [ConfigurationProperty(AutoReconnectAtLogonAttribute, IsRequired = true, IsKey = false)]
        public bool AutoreconnectAtLogon
        {
            get { return (bool) this[AutoReconnectAtLogonAttribute]; }
            set { this[AutoReconnectAtLogonAttribute] = value; }
        }

        /// <summary>
        /// Any string can be assigned here directly; only Get converts it to the enum.
        /// </summary>
        [ConfigurationProperty(LogoffActionAttribute, IsRequired = true, IsKey = false)]
        public string LogoffAction
        {
            get { return (string) this[LogoffActionAttribute]; }
            set { this[LogoffActionAttribute] = value; }
        }


        [ConfigurationProperty(ShowReconnectButtonAttribute, IsRequired = true, IsKey = false)]
        public bool ShowReconnectButton
        {
            get { return (bool) this[ShowReconnectButtonAttribute]; }
            set { this[ShowReconnectButtonAttribute] = value; }
        }

        [ConfigurationProperty(ShowDisconnectButtonAttribute, IsRequired = true, IsKey = false)]
        public bool ShowDisconnectButton
        {
            get { return (bool) this[ShowDisconnectButtonAttribute]; }
            set { this[ShowDisconnectButtonAttribute] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // A non-null object of another type makes the cast yield null and raises
            // NullReferenceException.
            var workspaceControl = configurationObject as Obrotro.StoreFront.Model.ReceiverForWeb.WorkspaceControl;
            if (workspaceControl == null)
            {
                throw new NullReferenceException("WorkspaceControl");
            }

            this.Enabled = workspaceControl.Enabled;
            this.AutoreconnectAtLogon = workspaceControl.AutoReconnectAtLogon;
            // ToString gives the member name and ToLower lowers every letter, so a member named
            // AbcDef would be stored as abcdef; ToLower with no argument uses the current culture.
            this.LogoffAction = workspaceControl.LogoffAction.ToString().ToLower();
            this.ShowReconnectButton = workspaceControl.ShowReconnectButton;
            this.ShowDisconnectButton = workspaceControl.ShowDisconnectButton;
            
        }

        public IConfigObject Get()
        {
            // LogoffAction is parsed from the stored lower-case text by EnumParser, with
            // default(LogoffAction) as the second argument; the other four fields are copied as
            // stored.
            var workspaceControl = new Obrotro.StoreFront.Model.ReceiverForWeb.WorkspaceControl
                {
                    AutoReconnectAtLogon = this.AutoreconnectAtLogon,
                    Enabled = this.Enabled,
                    LogoffAction =
                        EnumParser<Obrotro.StoreFront.Model.ReceiverForWeb.LogoffAction>.Parse(this.LogoffAction,
                            default(Obrotro.StoreFront.Model.ReceiverForWeb.LogoffAction)),
                    ShowDisconnectButton = this.ShowDisconnectButton,
                    ShowReconnectButton = this.ShowReconnectButton
                };

            return workspaceControl;
        }
    }
}
