/*
 * Refreshes the cluster summary for the snap-in through events: it publishes a refresh-started
 * event, then a changed notification carrying the summary from the cluster business layer.
 * PowerShell module exceptions are logged and rethrown. Any other exception is logged and reported
 * through a refresh-failed event. Every event is tagged "Cluster".
 */
using System;
using Obrotro.DeliveryServices.Admin.Cluster.Model;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.Exceptions;
using Microsoft.Practices.Composite.Events;

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode
{
    public static class ClusterController
    {
        public static void RefreshClusterDetails()
        {
            var eventAggregator = IoC.Resolve<IEventAggregator>();
            var clusterService = IoC.Resolve<IClusterConfigurationBL>();

            try
            {
                eventAggregator.GetEvent<ServiceRefreshStartedEvent>().Publish(new ServiceRefreshEventArgs("Cluster"));

                // If this throws, the started event has already gone out. For non-PowerShell
                // exceptions, listeners then receive the failed event instead of a changed
                // notification.
                ClusterNodeSummary clusterSummary = clusterService.GetSummary();

                eventAggregator.GetEvent<ServiceChangedNotificationEvent>().Publish(new ServiceChangedEventArgs("Cluster", clusterSummary));
            }
            catch (PowerShellModuleException exception)
            {
                Logger.TraceException(exception, "[ClusterController::RefreshClusterDetails] Exception refreshing details");
                throw;
            }
            catch (Exception exception)
            {
                Logger.LogException(exception, Properties.Resources.ClusterController_RefreshSummary_An_error_occurred_during_refresh);
                RaiseErrorEvent(eventAggregator, exception);
            }
        }

        static void RaiseErrorEvent(IEventAggregator eventAggregator, Exception e)
        {
            eventAggregator.GetEvent<ServiceRefreshFailedEvent>().Publish(new ServiceRefreshEventArgs("Cluster", e));
        }
    }
}
