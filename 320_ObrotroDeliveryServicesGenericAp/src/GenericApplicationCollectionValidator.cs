/*
 * Checks a loaded application collection for clashing identifiers. No two applications with a
 * present, enabled transform may share a markerKeyword, and no two with a present, enabled source
 * may share a resourceId. Disabled or missing parts map to null and are filtered out before
 * duplicates are counted.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.Model.Store.Interfaces;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.GenericApplications.Configuration.resources;
using Resources = Obrotro.DeliveryServices.GenericApplications.Configuration.resources.Resources;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Logging;

namespace Obrotro.DeliveryServices.GenericApplications.Configuration
{
    public class GenericApplicationCollectionValidator : ConfigurationValidatorBase
    {
        /// <summary>
        /// True for GenericApplicationCollection and any type derived from it.
        /// </summary>
        public override bool CanValidate(Type type)
        {
            var result = typeof(GenericApplicationCollection).IsAssignableFrom(type);
            return result;
        }

        public override void Validate(object value)
        {
            var apps = value as GenericApplicationCollection;

            // A null value, a value of another type (the cast yields null) and an empty collection
            // all pass without error.
            if (apps == null || apps.Count == 0)
            {
                return;
            }

            // Marker keywords are checked before resource ids, so when both repeat, only the
            // markerKeyword error is raised.
            var mkWords = apps.Entries().Select(GetMarkerKeyword).Where(IsNotNull);
            VerifyNoDuplicates(mkWords, "markerKeyword");

            var resIds = apps.Entries().Select(GetResourceId).Where(IsNotNull);
            VerifyNoDuplicates(resIds, "resourceId");

        }

        private static string GetResourceId(GenericApplicationElement app)
        {
            if (app == null || app.Source == null || !app.Source.Enabled)
            {
                return null;
            }
            else
            {
                return app.Source.ResourceId;
            }
        }

        private static string GetMarkerKeyword(GenericApplicationElement app)
        {
            if (app == null || app.Transform == null || !app.Transform.Enabled)
            {
                return null;
            }
            else
            {
                return app.Transform.MarkerKeyword;
            }
        }

        private static bool IsNotNull<T>(T obj) where T : class
        {
            return (obj != null);
        }

        private static void VerifyNoDuplicates<T>(IEnumerable<T> values, string propertyName)
        {
            // Example: keywords "a", "b", "a" group into a (2) and b (1), so only "a" comes back;
            // the message names markerKeyword, lists "a", is traced and then thrown.
            var duplicates = GetDuplicateValues(values);

            if (duplicates.Count() > 0)
            {
                var message = string.Format(Resources.DuplicatePropertyValues, propertyName, duplicates.ToArrayString());

                Trace.TraceError(message);

                throw new ConfigurationErrorsException(message);
            }
        }

        private static IEnumerable<T> GetDuplicateValues<T>(IEnumerable<T> values)
        {
            // Uses default equality, so string matching is case-sensitive; the query is lazy and
            // is evaluated again each time it is enumerated.
            return values
                .GroupBy(value => value)
                .Where(grp => grp.Count() > 1)
                .Select(grp => grp.Key);
        }
    }
}
