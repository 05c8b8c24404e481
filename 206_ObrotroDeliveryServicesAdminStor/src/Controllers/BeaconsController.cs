/*
 * Keeps a process-wide cached summary of internal and external beacons, which is loaded on first
 * read and replaced whenever RefreshBeacons runs. A refresh publishes a started event, refreshes
 * roaming data through StoresController, fills a new summary, swaps it in with
 * Interlocked.Exchange, and then publishes a changed event, or a failed event on error. The host
 * base URL is fetched once from IUtilitiesBL and becomes the address of a default internal beacon.
 * EnsureThereIsAnInternalBeacon saves that default beacon through IRoamingBL and adds it to the
 * cache when no internal beacon exists.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Controllers
{
    using System;
    using System.Threading;
    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
    using Obrotro.DeliveryServices.Admin.Stores.Properties;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
    using Microsoft.Practices.Composite.Events;

    /// <summary>
    /// Internal Beacons Controller.
    /// </summary>
    public static class BeaconsController
    {
        /// <summary>
        /// stores the BeaconsSummary
        /// </summary>
        private static BeaconsSummary beaconsSummary;

        private static string hostBaseUrl;

        private static string HostBaseUrl
        {
            get
            {
                // The URL is cached only when non-empty, so if the lookup yields null or empty,
                // every later read calls GetBaseHostUri again. The timeout output is discarded.
                if (string.IsNullOrEmpty(hostBaseUrl))
                {
                    IUtilitiesBL utilsBL = IoC.Resolve<IUtilitiesBL>();
                    long timeout;
                    utilsBL.GetBaseHostUri(out hostBaseUrl, out timeout);
                }

                return hostBaseUrl;
            }
        }

        /// <summary>
        /// Gets and sets the Beacons Summary
        /// </summary>
        /// <value>Roaming Beacons.</value>
        public static BeaconsSummary BeaconsSummary
        {
            get
            {
                // A failed refresh leaves the field unchanged, so on a first load this getter can
                // return null, and the next read tries again.
                if (beaconsSummary == null)
                {
                    RefreshBeacons();
                }

                return beaconsSummary;
            }

            private set
            {
                Interlocked.Exchange<BeaconsSummary>(ref beaconsSummary, value);
            }
        }

        /// <summary>
        /// Refreshes the beacons.
        /// </summary>
        public static void RefreshBeacons()
        {
            IEventAggregator eventAggregator = IoC.Resolve<IEventAggregator>();

            try
            {
                eventAggregator.GetEvent<ServiceRefreshStartedEvent>().Publish(new ServiceRefreshEventArgs("Beacons"));
                BeaconsSummary summary = new BeaconsSummary();

                StoresController.RefreshRoaming();

                summary.InternalBeacons.AddRange(StoresController.GetBeacons(BeaconType.Internal));

                summary.ExternalBeacons.AddRange(StoresController.GetBeacons(BeaconType.External));

                // The summary is published only after both lists are filled, so an exception above
                // leaves the previous summary in place.
                BeaconsSummary = summary;

                eventAggregator.GetEvent<ServiceChangedNotificationEvent>().Publish(new ServiceChangedEventArgs("Beacons", summary));
            }
            catch (Exception e)
            {
                // Exceptions are logged and reported as a ServiceRefreshFailedEvent instead of
                // being rethrown to the caller.
                Logger.LogException(e, Resources.Error_BeaconsController_BeaconsRefresh);

                RaiseErrorEvent(eventAggregator, e);
            }
        }

        private static void RaiseErrorEvent(IEventAggregator eventAggregator, Exception e)
        {
            eventAggregator.GetEvent<ServiceRefreshFailedEvent>().Publish(new ServiceRefreshEventArgs("Beacons", e));
        }

        internal static void EnsureThereIsAnInternalBeacon()
        {
            // When any internal beacon already exists, nothing is persisted and only the first one
            // is traced.
            if (BeaconsSummary.InternalBeacons.Count == 0)
            {
                BeaconDTO beacon = CreateDefaultInternalBeacon();
                IRoamingBL roamingBL = IoC.Resolve<IRoamingBL>();
                // The beacon is persisted before the cached list changes, so if SetInternalBeacon
                // throws, the cache keeps no unsaved beacon.
                roamingBL.SetInternalBeacon(beacon);
                BeaconsSummary.InternalBeacons.Add(beacon);
                Logger.TraceInfo("BeaconsController.CreateDefaultInternalBeacon: Created a new internal beacon '{0}'.", beacon.Address);
            }
            else
            {
                Logger.TraceInfo("BeaconsController.CreateDefaultInternalBeacon: Internal beacon '{0}' already defined.", BeaconsSummary.InternalBeacons[0].Address);
            }
        }

        internal static BeaconDTO CreateDefaultInternalBeacon()
        {
            BeaconDTO beacon = new BeaconDTO() { Address = HostBaseUrl };

            return beacon;
        }

        internal static bool BeaconAddressIsHostBaseUrl(BeaconDTO beacon)
        {
            // The comparison is ordinal and ignores case, so addresses differing only in letter
            // case count as equal.
            return beacon.Address.Equals(HostBaseUrl, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
