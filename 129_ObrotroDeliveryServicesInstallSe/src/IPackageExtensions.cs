using System;
using Obrotro.Cxmi.Common;
using System.Windows.Threading;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    /// <summary>
    /// Extension methods for IPackage.
    /// </summary>
    internal static class IPackageExtensions
    {
        /// <summary>
        /// Captured on the thread that first uses this class, so every action below runs on that
        /// thread's dispatcher, normally the UI thread.
        /// </summary>
        private static Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        /// <summary>
        /// Performs an action on a package when InstallState is Installed.
        /// </summary>
        public static void WhenInstalled(this IPackage package, Action<IPackage> action)
        {
            // Like the view-model helpers, this fires once for the current state and then on every
            // later matching change. Each call adds a handler that is never removed, so
            // registering twice makes the action run twice.
            if (package.InstallState == PackageState.Installed)
            {
                _dispatcher.SafeInvoke(action, package);
            }

            package.PropertyChanged += (sender, e) =>
            {
                // The raised event's InstallState is rechecked, so a change to any other state
                // does not fire the action.
                if (e.PropertyName == "InstallState" && package.InstallState == PackageState.Installed)
                {
                    _dispatcher.SafeInvoke(action, package);
                }
            };
        }

        /// <summary>
        /// Performs an action on a package when InstallState is not Installed.
        /// </summary>
        public static void WhenNotInstalled(this IPackage package, Action<IPackage> action)
        {
            if (package.InstallState != PackageState.Installed)
            {
                _dispatcher.SafeInvoke(action, package);
            }

            package.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "InstallState" && package.InstallState != PackageState.Installed)
                {
                    _dispatcher.SafeInvoke(action, package);
                }
            };
        }

        /// <summary>
        /// Performs an action on a package when IsEnabled is true.
        /// </summary>
        public static void WhenEnabled(this IPackage package, Action<IPackage> action)
        {
            if (package.IsEnabled)
            {
                _dispatcher.SafeInvoke(action, package);
            }

            package.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "IsEnabled" && package.IsEnabled)
                {
                    _dispatcher.SafeInvoke(action, package);
                }
            };
        }

        /// <summary>
        /// Performs an action on a package when IsEnabled is false.
        /// </summary>
        public static void WhenDisabled(this IPackage package, Action<IPackage> action)
        {
            if (!package.IsEnabled)
            {
                _dispatcher.SafeInvoke(action, package);
            }

            package.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "IsEnabled" && !package.IsEnabled)
                {
                    _dispatcher.SafeInvoke(action, package);
                }
            };
        }
    }
}
