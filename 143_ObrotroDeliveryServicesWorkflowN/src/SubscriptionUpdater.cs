/*
 * Writes a workflow-reported subscription state into the subscription store. Enabled and Update
 * each create and dispose their own subscriptions manager from the service locator, so callers
 * check Enabled first and then call Update per subscription. Update rebuilds the properties with
 * the latest status message but writes to the store only when the status differs. A successful
 * write is saved before the rebuilt subscription is returned for the caller to swap into its list.
 */
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ServiceLocator;
using ServiceLocation = Obrotro.DeliveryServices.ServiceLocator.ServiceLocation;
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.DazzleResources.Workflow;
using com.obrotro.wing.types;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Models;

namespace Obrotro.DeliveryServices.Workflow.NFuse
{
    public class SubscriptionUpdater
    {
        /// <summary>
        /// Reads the flag from a fresh manager on every access and disposes it afterwards; the
        /// value is not cached.
        /// </summary>
        public static bool Enabled
        {
            get
            {
                ISubscriptionsManagerFactory subscriptionsManagerFactory =
                    ServiceLocation.GetInstance<ISubscriptionsManagerFactory>();
                using (var sm = subscriptionsManagerFactory.Create())
                {
                    return sm.Enabled;
                }
            }
        }

        /// <summary>
        /// Returns NoChange when status is equal, Updated with the rebuilt subscription, or UpdateFailed;
        /// a store conflict becomes a WorkflowConflictException.
        /// </summary>
        public static NFuseUpdateResult Update(
            SubscriptionInfo existingSubscription,
            com.obrotro.wing.types.SubscriptionState updateSubscription)
        {
            // The state is checked before the subscription, so when both are null the exception
            // names updateSubscription.
            if (updateSubscription == null)
            {
                TraceHelper.Tracer.WriteError("Update: Missing subscription update data");
                throw new ArgumentNullException(nameof(updateSubscription));
            }

            if (existingSubscription == null)
            {
                TraceHelper.Tracer.WriteError("Update: Missing subscription data");
                throw new ArgumentNullException(nameof(existingSubscription));
            }

            // The status message replaces any earlier value under SubscriptionResponseReason as a
            // one-item list, or is added when absent. This runs before the status comparison, so a
            // NoChange result is returned after the properties are built but without any store
            // write.
            var modifiedProperties = existingSubscription.Properties.ToDictionary();

            if (modifiedProperties.ContainsKey(NFuseWorkflowAdaptor.SubscriptionResponseReason))
            {
                modifiedProperties[NFuseWorkflowAdaptor.SubscriptionResponseReason] = 
                    new List<string> { updateSubscription.StatusMessage };
            }
            else
            {
                modifiedProperties.Add(NFuseWorkflowAdaptor.SubscriptionResponseReason,
                    new List<string> { updateSubscription.StatusMessage });
            }

            var newProperties = new SubscriptionProperties(modifiedProperties);

            var newStatus = updateSubscription.Status;
            // Compare data to see if update is needed.
            if (newStatus == existingSubscription.Status)
            {
                return new NFuseUpdateResult(SubscriptionUpdateResult.NoChange);
            }

            // Create a new subscription
            var newSubscription = new SubscriptionInfo
            {
                SubscriptionId = existingSubscription.SubscriptionId,
                Status = newStatus,
                Properties = newProperties,
                ResourceId = existingSubscription.ResourceId
            };

            // create subscription update
            var subscriptionUpdateData = new SubscriptionUpdateData
            {
                Status = newSubscription.Status,
                Merge = true,
                Properties = newSubscription.Properties,
            };

            ISubscriptionsManagerFactory subscriptionsManagerFactory =
                ServiceLocation.GetInstance<ISubscriptionsManagerFactory>();
            using (var subscriptionsManager = subscriptionsManagerFactory.Create())
            {
                try
                {
                    // The result is either Updated or UpdateFailed; the rebuilt subscription is
                    // attached in both cases, but the shown callers use it only for Updated.
                    var result = UpdateSubscription(subscriptionsManager, existingSubscription, subscriptionUpdateData);
                    return new NFuseUpdateResult(result, newSubscription);
                }
                catch (SubscriptionsDataConflictException ex)
                {
                    TraceHelper.Tracer.WriteError("Update: subscription update resulted in conflict, {0}", ex);
                    // The conflict is rethrown as a workflow conflict; all other failures become
                    // an UpdateFailed result.
                    throw new WorkflowConflictException { Reason = ConflictReasons.GeneralDataStoreConflict };
                }
                catch (Exception ex)
                {
                    // Any other exception, including one from SaveChanges, is traced and reported
                    // as UpdateFailed instead of being thrown.
                    TraceHelper.Tracer.WriteError("Update: subscription update failed, {0}", ex);
                    return new NFuseUpdateResult(SubscriptionUpdateResult.UpdateFailed);
                }
            }
        }

        /// <summary>
        /// A non-success result from the manager returns UpdateFailed without saving, and
        /// SaveChanges runs only after success. Tracing is guarded by level checks, so the enum
        /// names are formatted only when that level is on.
        /// </summary>
        private static SubscriptionUpdateResult UpdateSubscription(
            ISubscriptionsManager subscriptionsManager,
            SubscriptionInfo subscription,
            SubscriptionUpdateData updateData)
        {
            var subscriptionUpdateResult =
                subscriptionsManager.UpdateSubscription(subscription.SubscriptionId, updateData);
            if (subscriptionUpdateResult != OperationResult.Success)
            {
                if (TraceHelper.Tracer.TraceError)
                {
                    TraceHelper.Tracer.WriteError(
                        "Update: subscription update failed for '{0}' from {1} to {2}",
                        subscription.SubscriptionId,
                        Enum.GetName(typeof(SubscriptionStatus), subscription.Status),
                        Enum.GetName(typeof(SubscriptionStatus), updateData.Status));
                }

                return SubscriptionUpdateResult.UpdateFailed;
            }

            subscriptionsManager.SaveChanges();

            if (TraceHelper.Tracer.TraceInfo)
            {
                TraceHelper.Tracer.WriteInformation(
                    "Update: subscription updated for '{0}' from {1} to {2}",
                    subscription.SubscriptionId,
                    Enum.GetName(typeof(SubscriptionStatus), subscription.Status),
                    Enum.GetName(typeof(SubscriptionStatus), updateData.Status));
            }

            return SubscriptionUpdateResult.Updated;
        }
    }
}
