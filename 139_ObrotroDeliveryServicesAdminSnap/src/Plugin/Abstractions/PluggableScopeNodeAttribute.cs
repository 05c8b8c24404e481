/*
 * Defines a marker attribute with no data that may appear once on a class and is not inherited by
 * subclasses.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class PluggableScopeNodeAttribute : Attribute
    {
        public PluggableScopeNodeAttribute()
        {
        }
    }
}
