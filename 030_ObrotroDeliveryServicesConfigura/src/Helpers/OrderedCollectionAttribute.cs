/*
 * A marker attribute for classes that carries no data and is allowed once per class.
 */
using System;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class OrderedCollectionAttribute : Attribute { }
}
