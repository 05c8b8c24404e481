using System;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    /// <summary>
    /// Runs an action on an object and hands the same object back, so a result can be filled in
    /// where it is returned.
    /// </summary>
    internal static class ObjectExtensions
    {
        public static T With<T>(this T target, Action<T> action)
        {
            action(target);
            return target;
        }
    }
}
