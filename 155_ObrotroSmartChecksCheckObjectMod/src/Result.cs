/*
 * Holds the outcome of an alert analysis as seven named properties: the alerts, the Machine,
 * XdSite and XdMcat targets, the References that tie alerts to targets, and two lists of those
 * References marking alerts as activated or deactivated. The constructor creates one property
 * container per list and registers it under its name. It then wraps each container in a public
 * proxy that installs an empty sequence. Callers, such as ResultExtensions, change the lists
 * through those proxies.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace Obrotro.SmartChecks.CheckObjectModel
{
    public class Result : CISObject
    {
        /// <summary>
        /// A plain list kept apart from the registered properties, so alerts added here do not
        /// appear in Alerts.
        /// </summary>
        private readonly List<Alert> healthCheckAlerts = new List<Alert>();

        private const string PROPERTY_NAME_ALERTS = "alerts";
        private const string PROPERTY_NAME_MACHINES = "machines";
        private const string PROPERTY_NAME_XDSITES = "xdSites";
        private const string PROPERTY_NAME_XDMCATS = "xdMcats";
        private const string PROPERTY_NAME_REFS = "refs";
        private const string PROPERTY_NAME_ACTIVATEALERTS = "activateAlerts";
        private const string PROPERTY_NAME_DEACTIVATEALERTS = "deactivateAlerts";

        public List<Alert> HealthCheckAlerts
        {
            get
            {
                return healthCheckAlerts;
            }
        }


        /// <summary>
        /// Serialize the <see cref="Result" /> instance to a JSON string
        /// </summary>
        /// <returns>The JSON string.</returns>
        public string ToJson()
        {
            var serializer = new JavaScriptSerializer();
            return serializer.Serialize(this);
        }


        public
        Result():base()
        {
            var alertPropertyContainer = new SequencePropertyContainer<Alert>();
            var machinePropertyContainer = new SequencePropertyContainer<Machine>();
            var xdSitePropertyContainer = new SequencePropertyContainer<XdSite>();
            var xdMcatPropertyContainer = new SequencePropertyContainer<XdMcat>();
            // Alerts, targets and links are held as full objects, while the two activation lists
            // below hold only the numeric Refs of Reference objects.
            var refPropertyContainer = new SequencePropertyContainer<Reference>();

            var activatedAlertsPropertyContainer = new RefSequencePropertyContainer();
            var deactivatedAlertsPropertyContainer = new RefSequencePropertyContainer();

            this.AddProperty(PROPERTY_NAME_ALERTS, alertPropertyContainer);
            this.AddProperty(PROPERTY_NAME_MACHINES, machinePropertyContainer);
            this.AddProperty(PROPERTY_NAME_XDSITES, xdSitePropertyContainer);
            this.AddProperty(PROPERTY_NAME_XDMCATS, xdMcatPropertyContainer);
            this.AddProperty(PROPERTY_NAME_REFS, refPropertyContainer);
            this.AddProperty(PROPERTY_NAME_ACTIVATEALERTS, activatedAlertsPropertyContainer);
            this.AddProperty(PROPERTY_NAME_DEACTIVATEALERTS, deactivatedAlertsPropertyContainer);

            // Each proxy sets its container's value to a new empty sequence, so every list starts
            // empty rather than null.
            Alerts = new SequenceProxy<Alert>(alertPropertyContainer);
            Machines = new SequenceProxy<Machine>(machinePropertyContainer);
            XdSites = new SequenceProxy<XdSite>(xdSitePropertyContainer);
            XdMcats = new SequenceProxy<XdMcat>(xdMcatPropertyContainer);
            Refs = new SequenceProxy<Reference>(refPropertyContainer);
            ActivateAlerts = new RefSequenceProxy(activatedAlertsPropertyContainer);
            DeactivateAlerts = new RefSequenceProxy(deactivatedAlertsPropertyContainer);
        }

        public SequenceProxy<Alert> Alerts { get;}
        public SequenceProxy<Machine> Machines { get; }
        public SequenceProxy<XdSite> XdSites { get; }
        public SequenceProxy<XdMcat> XdMcats { get; }
        public SequenceProxy<Reference> Refs { get; }
        public RefSequenceProxy ActivateAlerts { get; }
        public RefSequenceProxy DeactivateAlerts { get; }
    }
}
