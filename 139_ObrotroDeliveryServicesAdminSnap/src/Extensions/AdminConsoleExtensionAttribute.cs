/*
 * Marks a class as a console extension. It can be applied once per class and is not inherited.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Extensions
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class AdminConsoleExtensionAttribute : Attribute
    {
    }
}
