/*
 * Validation-failure exception that keeps the invalid property name/value pairs and builds its
 * message text from those pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Exceptions
{
    public class InvalidResourceException: Exception
    {
        public InvalidResourceException(List<KeyValuePair<string, object>> invalidProperties)
            : base(FormatMessage(invalidProperties))
        {
            InvalidProperties = invalidProperties;
        }

        public IReadOnlyCollection<KeyValuePair<string, object>> InvalidProperties { get; }

        private static string FormatMessage(List<KeyValuePair<string, object>> invalidProperties)
        {
            // Each KeyValuePair prints as "[key, value]". For example, two entries give
            // "...Properties: [Name, ]; [Size, 0]", where a null value prints as nothing.
            return "Resource validation failed. Invalid Properties: " + string.Join(";", invalidProperties);
        }
    }
}
