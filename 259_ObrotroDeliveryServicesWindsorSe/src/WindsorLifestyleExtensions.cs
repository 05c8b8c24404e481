/*
 * Chooses per-web-request or singleton registration from a process-wide static flag that is read
 * on each call. Callers can flip UsePerWebRequestLifestyle and restore it with Reset.
 */
namespace Obrotro.DeliveryServices.WindsorServiceLocator
{
    using Castle.MicroKernel.Registration;
    using Castle.MicroKernel.Registration.Lifestyle;

    public static class WindsorLifestyleExtensions
    {
        #region fields
        public const bool DefaultUsePerWebRequestLifestyle = true;
        public static bool UsePerWebRequestLifestyle = DefaultUsePerWebRequestLifestyle;
        #endregion

        public static void Reset()
        {
            UsePerWebRequestLifestyle = true;
        }

        public static ComponentRegistration<T> PerWebRequestOrOverride<T>(
            this LifestyleGroup<T> group) where T : class
        {
            // Registrations made while the flag is false become singletons. Ones already made keep
            // their lifestyle.
            if (!UsePerWebRequestLifestyle)
            {
                return group.Singleton;
            }

            return group.PerWebRequest;
        }
    }
}
