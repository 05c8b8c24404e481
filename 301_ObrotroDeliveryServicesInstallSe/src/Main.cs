/*
 * Startup path called with the host context. It builds a WPF Application and a Unity container,
 * then registers the context, its engine, role provider, command line, install provider, install
 * model and the EULA path under the name EulaPath. It then resolves MainWindow and runs the
 * application until that window closes. All registrations must come before the resolve, because
 * the MainWindow constructor pulls the engine, context, command line and EulaPath string from the
 * container.
 */
using System;
using System.Windows;
using Obrotro.Cxmi.Common;
using Obrotro.Cxmi.XenApp.Interfaces;
using Microsoft.Practices.Unity;
using Obrotro.DeliveryServices.Install.ServerSetup.Core;


namespace Obrotro.DeliveryServices.Install.ServerSetup
{
    public class Main 
    {
        [STAThread]
		public static void CxmiStart(ICxmiContext context) 
		{
            var app = new Application();
            var container = new UnityContainer();

			try 
			{
                container.RegisterInstance(context);
                container.RegisterInstance(context.Engine);
                container.RegisterInstance(context.GetRoleProvider());
                container.RegisterInstance(new CxmiCommandLine(container));
                container.RegisterInstance<IInstallProvider>(new CxmiInstallProvider(context));
                container.RegisterInstance<IInstallModel>(new InstallModel(container));
                container.RegisterInstance("EulaPath", GetEulaPath(context));

                var mainWindow = (MainWindow) container.Resolve<MainWindow>();

                // The engine is told the UI has started only once the window has loaded; closing
                // the window cancels the host context.
                mainWindow.Loaded += (sender, args) => context.Engine.BroadcastEvent("ui_started");
                mainWindow.Closed += (sender, args) => context.Cancel();

                app.Run(mainWindow);
			}
            catch (Exception)
            {
                // On any failure, the dispatcher is shut down and the context cancelled before
                // rethrowing; a bare throw keeps the original stack trace.
                app.Dispatcher.InvokeShutdown();
                context.Cancel();
                throw;
            }
		}

        private static string GetEulaPath(ICxmiContext context)
        {
            string eulaPath;
            // A missing property yields an empty string, which LoadEula treats as no EULA, adding
            // an empty document instead.
            if (context.Engine.PropertyStore.TryGetValue("Strings.Paths.EulaRtf", out eulaPath))
            {
                return eulaPath;
            }

            return string.Empty;
        }
    }
}
