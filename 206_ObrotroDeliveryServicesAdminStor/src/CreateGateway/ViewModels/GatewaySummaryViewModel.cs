/*
 * Builds the final summary page of the gateway wizard. Each time it is shown, it sets a title
 * naming the gateway and rebuilds two follow-up bullet items. The first bullet carries a command
 * that publishes ConfigureBeaconsEvent through the event aggregator, and the second is text only.
 * Failures while publishing are logged and not thrown back into the UI.
 */
using System;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Events;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using IEventAggregator = Microsoft.Practices.Composite.Events.IEventAggregator;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels
{
    public class GatewaySummaryViewModel : SummaryViewModelBase
    {
        internal GatewaySummaryViewModel(ExtendedGatewayDTO gateway)
        {
            GateWay = gateway;
        }

        public ExtendedGatewayDTO GateWay { get; private set; }

        public override void OnShow()
        {
            PopulateViewModelData();
        }

        private void PopulateViewModelData()
        {
            // OnShow can run more than once, so the list is cleared first; without this,
            // revisiting the page would show both bullets twice.
            BulletItems.Clear();

            // populate items for this page
            Title = string.Format(Resources.WizardPageSummary_GatewayAddedSuccessfully, GateWay.Name);

            // Add Beacons
            BulletItems.Add(new BulletItemViewModel(Resources.WizardPageSummary_AddBeaconPoints,
                new DelegateCommand<object>(o => { RaiseManageBeaconsEvent(); }))
            {
                Description = Resources.WizardPageSummary_BeaconsAreRequiredBecause
            });

            // Associate Stores
            BulletItems.Add(new BulletItemViewModel(Resources.WizardPageSummary_AssignGatewayToStores)
            {
                Description = Resources.WizardPageSummary_SelectStores
            });
        }

        private void RaiseManageBeaconsEvent()
        {
            Logger.TraceInfo("AddGatewayWizardSummaryViewModel.RaiseManageBeaconsEvent");

            // A failure while resolving the aggregator or publishing is caught and logged, so the
            // command invoked from the bullet does not throw into the view.
            try
            {
                // pass the context to underlying node
                var eventAggregator = IoC.Resolve<IEventAggregator>();

                // The event carries the "Gateways" string and a null second argument, and
                // subscribers receive exactly this pair.
                var storesScopeNodeDataBundle = new ServiceEventArgs("Gateways", null);
                eventAggregator.GetEvent<ConfigureBeaconsEvent>().Publish(storesScopeNodeDataBundle);
            }
            catch (Exception exception)
            {
                Logger.TraceInfo("AddGatewayWizardSummaryViewModel.RaiseManageBeaconsEvent: Exception - {0}", exception.Message);
                Logger.LogException(exception, Resources.WizardPageSummary_ManageBeaconsError);
            }
        }
    }
}
