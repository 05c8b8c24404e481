/*
 * Common base for store dialog view models. It resolves the stores business layer and the event
 * aggregator, holds the store being edited, and ties IsBusy to service refresh events. Each
 * subscription is paired with an unsubscribe action so that Dispose can detach them all. When save
 * completion is reported, it publishes the edited store in StoreConfigurationChangedEvent unless
 * NotifyStoreChanges has been turned off.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Stores.Utilities;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Composite.Presentation.Events;
using Obrotro.DeliveryServices.Admin.Stores.Model.ServiceRecord;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs
{
    public abstract class StoreDialogViewModelBase : DialogViewModelBase, IDisposable
    {
        #region Constructor
        protected StoreDialogViewModelBase()
            : base((ISimpleMessageBoxProvider)IoC.Resolve<IMessageBoxProvider>())
        {
            StoresBL = IoC.Resolve<IStoresBL>();

            eventAggregator = IoC.Resolve<IEventAggregator>();

            // A refresh start sets IsBusy; a service change notification or a refresh failure
            // clears it.
            var changeEventToken = 
               eventAggregator
                .GetEvent<ServiceChangedNotificationEvent>()
                        .Subscribe((b) => IsBusy = false);
            // The closure captures the token so that Dispose removes exactly this subscription.
            eventUnsubscribers.Add(() 
               => eventAggregator.GetEvent<ServiceChangedNotificationEvent>().Unsubscribe(changeEventToken));

            var refreshStartEventToken =
               eventAggregator
                  .GetEvent<ServiceRefreshStartedEvent>()
                        .Subscribe((b) => IsBusy = true);
            eventUnsubscribers.Add(()
               => eventAggregator.GetEvent<ServiceRefreshStartedEvent>().Unsubscribe(refreshStartEventToken));

            var refreshEndEventToken =
                eventAggregator
                    .GetEvent<ServiceRefreshFailedEvent>()
                        .Subscribe((b) => IsBusy = false);
            eventUnsubscribers.Add(()
               => eventAggregator.GetEvent<ServiceRefreshFailedEvent>().Unsubscribe(refreshEndEventToken));

            // On by default, so every derived dialog publishes store changes unless it sets this
            // to false.
            NotifyStoreChanges = true;
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Unsubscribes from all subscribed events.
        /// </summary>
        public void Dispose()
        {
            // Stops a second call from running the unsubscribers again.
            if (disposed) return;

            foreach (var unsub in eventUnsubscribers)
            {
                unsub();
            }

            disposed = true;
        }
        #endregion

        protected IStoresBL StoresBL { get; set; }

        protected StoreSiteSummary StoreSummary { get; set; }
        private readonly IEventAggregator eventAggregator;
        private bool disposed = false;
        /// <summary>
        /// Filled only in the constructor, one entry per subscribed event, three in all.
        /// </summary>
        private readonly List<Action> eventUnsubscribers = new List<Action>();

        protected bool NotifyStoreChanges { get; set; }

        protected override void SaveChangesCompletedInternal()
        {
            base.SaveChangesCompletedInternal();

            // Skipped when no store was ever set or when notifications are turned off.
            if (StoreSummary != null && NotifyStoreChanges)
            {
                eventAggregator.GetEvent<StoreConfigurationChangedEvent>().Publish(StoreSummary);
            }
        }

        /// <summary>
        /// Derived dialogs override this to set up their own state and call the base first so that
        /// StoreSummary is set.
        /// </summary>
        public virtual void SetStore(StoreSiteSummary store)
        {
            StoreSummary = store;
        }
    }
}
