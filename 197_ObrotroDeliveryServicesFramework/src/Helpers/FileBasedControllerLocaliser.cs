/*
 * Builds error text about a single feature instance from resource format strings. Each method
 * rejects a null instance, then fills the resource's placeholders with fields of the instance.
 * When the resource string is null or empty, the method returns a fixed identifier instead, so an
 * error message is never blank.
 */
using System;
using Obrotro.DeliveryServices.Framework.FileBased.DataObjects;

namespace Obrotro.DeliveryServices.Framework.FileBased.Helpers
{
    /// <summary>
    /// Helper class providing localised messages for controllers.
    /// </summary>
    public static class FileBasedControllerLocaliser
    {
        /// <summary>
        /// In the format, {0} receives the instance Id and {1} receives its ClassType.
        /// </summary>
        public static String BadClassTypeInInstance(FeatureInstanceDTO featureInstance)
        {
            if (featureInstance == null)
            {
                throw new ArgumentNullException("featureInstance");
            }

            var message = Properties.Resources.BadClassTypeInInstance;
            return String.IsNullOrEmpty(message) ? "BadClassTypeInInstance" : String.Format(message, featureInstance.Id, featureInstance.ClassType);
        }

        /// <summary>
        /// Used when an instance's TenantId is not allowed or matches no declared tenant. {0}
        /// receives the Id and {1} receives the TenantId.
        /// </summary>
        public static String InvalidTenantInInstance(FeatureInstanceDTO featureInstance)
        {
            if (featureInstance == null)
            {
                throw new ArgumentNullException("featureInstance");
            }

            var message = Properties.Resources.InvalidTenantIdInInstance;
            return String.IsNullOrEmpty(message) ? "InvalidTenantIdInInstance" : String.Format(message, featureInstance.Id, featureInstance.TenantId);
        }

        /// <summary>
        /// Used when an instance has the empty GUID as its tenant in multi-tenant mode. Only the Id
        /// fills {0}.
        /// </summary>
        public static String NoTenantInInstance(FeatureInstanceDTO featureInstance)
        {
            if (featureInstance == null)
            {
                throw new ArgumentNullException("featureInstance");
            }

            var message = Properties.Resources.InstanceNotOwnedError;
            return String.IsNullOrEmpty(message) ? "InstanceNotOwned" : String.Format(message, featureInstance.Id);
        }

        public static String MissingParentInInstance(FeatureInstanceDTO featureInstance)
        {
            if (featureInstance == null)
            {
                throw new ArgumentNullException("featureInstance");
            }

            var message = Properties.Resources.MissingParentInInstance;
            // The order differs from the other methods here: {0} receives the Parent and {1}
            // receives the instance Id.
            return String.IsNullOrEmpty(message) ? "MissingParentInInstance" : String.Format(message, featureInstance.Parent, featureInstance.Id);
        }
    }
}
