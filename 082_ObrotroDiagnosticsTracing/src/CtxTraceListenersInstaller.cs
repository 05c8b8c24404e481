/*
 * Finds trace listeners in an application configuration file and creates the ones whose types live
 * in this assembly. The listener entries come from trace/listeners, sharedListeners and the
 * listeners of each source. Each one found is handed to an action that installs, uninstalls or
 * collects it, and install or uninstall disposes it afterwards. ApplyAppConfigFile instead
 * rebuilds the live Trace.Listeners collection from the file's trace listeners, resolving shared
 * listeners by name. The installer overrides run the same scan against this assembly's own .config
 * during setup, rollback and removal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install; // To reference CtxInstaller.cs in System.Configuration.Install.dll
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Security.Permissions;
using System.Security.Principal;

using Microsoft.Win32;

namespace Obrotro.Diagnostics.Tracing
{
	public class CtxTraceListenersInstaller : System.Configuration.Install.Installer
	{
		/// <summary>
		/// For example, C:\app\Svc.dll gives C:\app\Svc.dll.config.
		/// </summary>
		protected string AssemblyConfigFileName { get { return this.GetType().Assembly.Location + ".config"; } }

		/// <summary>
		/// Every occurrence of "vshost.exe" is replaced, so App.vshost.exe.config becomes
		/// App.exe.config.
		/// </summary>
		protected static string AppDomainConfigFileName
		{
			get
			{
				// returns *.exe.config in case of *.vshost.exe
				return AppDomain.CurrentDomain.SetupInformation.ConfigurationFile.Replace("vshost.exe", "exe");
			}
		}

		/// <summary>
		/// For example, C:\app\Svc.dll becomes C:\app\Logs\, always with a trailing backslash.
		/// </summary>
		protected string BuildLogsFolder()
		{
			string assemblyFile = this.GetType().Assembly.Location;
			string assemblyExtension = Path.GetExtension(assemblyFile);
			string baseFile = assemblyFile.Substring(0, assemblyFile.Length - assemblyExtension.Length);
			return Path.GetDirectoryName(baseFile) + "\\Logs\\";
		}

		/// <summary>
		/// For example, C:\app\Svc.dll with ".csv" becomes C:\app\Logs\Svc.csv; an extension
		/// without a leading dot is rejected.
		/// </summary>
		protected string BuildLogFileName(string extension)
		{
			if (string.IsNullOrEmpty(extension) || !extension.StartsWith(".", StringComparison.Ordinal))
			{
				throw new ArgumentException(String.Format("Extension must start with a dot"));
			}

            string assemblyFile = this.GetType().Assembly.Location;
			string assemblyExtension = Path.GetExtension(assemblyFile);
			string baseFile = assemblyFile.Substring(0, assemblyFile.Length - assemblyExtension.Length);
            return Path.GetDirectoryName(baseFile) + "\\Logs\\" + Path.GetFileName(baseFile) + extension;
		}

		public void Install()
		{
			Install(AssemblyConfigFileName);
		}

		/// <summary>
		/// Null means the current AppDomain's configuration file; each listener found is installed
		/// and then disposed.
		/// </summary>
		public static void Install(string appConfigFile = null)
		{
			if (appConfigFile == null)
			{
				appConfigFile = AppDomainConfigFileName;
			}

			try
			{
				var logger = new ConsoleLogger();
				ScanListenerCollections(logger, appConfigFile, ctxListener =>
				{
					using (ctxListener)
					{
						ctxListener.Install(logger);
					}
				});
			}
			catch
			{
				// Clean up config on failure
				try { Uninstall(appConfigFile); }
				catch (Exception ex) { TraceModules.System.TraceError(ex.ToString()); }
				// Before the original exception is rethrown, the uninstall attempts to undo any
				// listeners already installed; failures of that cleanup are only traced.
				throw;
			}
		}

		public void Uninstall()
		{
			Uninstall(AssemblyConfigFileName);
		}

        private delegate void ActionToExecute(CtxTraceListener ctxListener);

        /// <summary>
        /// The returned listeners are not disposed and belong to the caller; NullLogger keeps the
        /// scan silent.
        /// </summary>
        public static IEnumerable<ITraceProvider> GetTraceProviders(string appConfigFile = null)
        {
            if (null == appConfigFile) appConfigFile = AppDomainConfigFileName;

            var providers = new List<ITraceProvider>();

            var logger = new NullLogger();
            ScanListenerCollections(logger, appConfigFile, ctxListener =>
            {
                // The cast throws for a listener in this assembly that does not implement
                // ITraceProvider.
                providers.Add((ITraceProvider)ctxListener);
            });
            return providers;
        }
		/// <summary>
		/// Live listeners are disposed and removed first, so their files are released before the
		/// configured listeners are uninstalled.
		/// </summary>
		public static void Uninstall(string appConfigFile = null, bool removeAppConfig = false)
		{
			if (appConfigFile == null)
			{
				appConfigFile = AppDomainConfigFileName;
			}

			// Cleanup running instance
			var tls = new System.Diagnostics.TraceListener[System.Diagnostics.Trace.Listeners.Count];
			// Iterating over a copy lets listeners be removed from the live collection without
			// disturbing the loop.
			System.Diagnostics.Trace.Listeners.CopyTo(tls, 0);
			for (int i = tls.Length - 1; i >= 0; i--)
			{
				var tl = tls[i] as CtxTraceListener;
				if (tl == null) continue;

				// Console providers are left running.
				if (tl is ConsoleProvider) continue;

				tl.Dispose();
				System.Diagnostics.Trace.Listeners.Remove(tl);
			}

			var logger = new ConsoleLogger();
			ScanListenerCollections(logger, appConfigFile, ctxListener =>
			{
				using (ctxListener)
				{
					ctxListener.Uninstall(logger);
				}
			});

			// Deleting the file is optional and best effort; failures are traced, not thrown.
			if (removeAppConfig && File.Exists(appConfigFile))
			{
				try
				{
					File.Delete(appConfigFile);
				}
				catch (Exception ex)
				{
					TraceModules.System.TraceError(ex.ToString());
				}
			}
		}

		/// <summary>
		/// Initializing first makes Enabled reflect the listener's configured attributes before it
		/// is judged.
		/// </summary>
		public void ApplyEnabledAttribute()
		{
			// Remove disabled listeners from the running instance
			var tls = new System.Diagnostics.TraceListener[System.Diagnostics.Trace.Listeners.Count];
			System.Diagnostics.Trace.Listeners.CopyTo(tls, 0);
			for (int i = tls.Length - 1; i >= 0; i--)
			{
				var tl = tls[i] as CtxTraceListener;
				if (tl == null) continue;

				// Force listener initalization
				tl.InitializeListenerIfNeeded();

				if (tl.Enabled) continue;

				tl.Dispose();
				System.Diagnostics.Trace.Listeners.Remove(tl);
			}
		}

		public void ApplyAppConfigFile()
		{
			ApplyAppConfigFile(AssemblyConfigFileName);
		}

		/// <summary>
		/// Unlike the scan, this replaces the process's live trace listeners and does not restrict
		/// types to this assembly.
		/// </summary>
		public static void ApplyAppConfigFile(string appConfigFile = null)
		{
			if (appConfigFile == null)
			{
				appConfigFile = AppDomainConfigFileName;
			}

			var logger = new ConsoleLogger();
			logger.LogMessage();
			logger.LogMessage("appConfigFile = {0}", appConfigFile);

			// Load app.config into dom
			var sharedListeners = new Dictionary<string, XmlNode>();
			var doc = new XmlDocument();
			doc.Load(appConfigFile);

			// Load Shared Listeners into dictionary
			var sharedListenersNode = doc.DocumentElement.SelectSingleNode(
				"/configuration/system.diagnostics/sharedListeners");

			// Only shared entries with both name and type are recorded; a repeated name makes
			// Dictionary.Add throw.
			if (null != sharedListenersNode && null != sharedListenersNode.ChildNodes)
			{
				foreach (XmlNode node in sharedListenersNode.ChildNodes)
				{
					if (!(node is XmlElement)) continue;
					var name = node.Attributes["name"];
					if (name == null) continue;
					var type = node.Attributes["type"];
					if (type == null) continue;
					sharedListeners.Add(name.Value, node);
				}
			}

			// Find Listeners
			var listenersNode = doc.DocumentElement.SelectSingleNode(
				"/configuration/system.diagnostics/trace/listeners");

			// Clearing happens only when a trace listeners section exists, and it removes
			// listeners of every type; afterwards only enabled CtxTraceListener instances from the
			// file are added back.
			if (null != listenersNode && null != listenersNode.ChildNodes)
			{
				// Remove all Listeners
				System.Diagnostics.Trace.Listeners.Clear();

				foreach (XmlNode node in listenersNode.ChildNodes)
				{
					if (!(node is XmlElement)) continue;

					// Elements other than add, such as remove or clear, are ignored.
					if (!node.Name.Equals("Add", StringComparison.OrdinalIgnoreCase)) continue;

					var name = node.Attributes["name"];
					if (name == null) continue;

					var type = node.Attributes["type"];
					// An entry with a type is built from its own attributes; an entry without one
					// is built from the shared listener with the same name.
					if (type != null)
					{
						var traceListenerType = Type.GetType(type.Value);
						var ctxListener = CreateCtxTaceListener(logger, node, name.Value, traceListenerType);
						if (null == ctxListener) continue;
						if (ctxListener.Enabled)
						{
							System.Diagnostics.Trace.Listeners.Add(ctxListener);
						}
						else
						{
							ctxListener.Dispose();
						}
					}
					else
					{
						XmlNode sharedListenerNode;
						if (!sharedListeners.TryGetValue(name.Value, out sharedListenerNode)) continue;

						var traceListenerType = Type.GetType(sharedListenerNode.Attributes["type"].Value);
						var ctxListener = CreateCtxTaceListener(logger, sharedListenerNode,
							sharedListenerNode.Attributes["name"].Value, traceListenerType);
						if (null == ctxListener) continue;
						if (ctxListener.Enabled)
						{
							System.Diagnostics.Trace.Listeners.Add(ctxListener);
						}
						else
						{
							ctxListener.Dispose();
						}
					}
				}
			}
		}

		/// <summary>Overrides Install</summary>
		/// <summary>Performs the installation as defined in the installation class</summary>
		/// <param name="stateSaver">IDictionary used to save information needed to perform a commit, rollback, or uninstall operation</param>
		/// <returns />
		public override void Install(IDictionary stateSaver)
		{
			// Logs go to the installer context so they appear in the installer's output.
			var contextLogger = new ContextLogger(this.Context);
			try
			{
				// Base installers run before any listener is installed; a failure is logged and
				// rethrown so the installer can roll back.
				base.Install(stateSaver);
                ScanListenerCollections(contextLogger, AssemblyConfigFileName, ctxListener =>
                {
                    using (ctxListener)
                    {
                        ctxListener.Install(contextLogger);
                    }
                });
			}
			catch (Exception ex)
			{
                contextLogger.LogMessage(ex.ToString());
				throw;
			}
		}

		/// <summary>Overrides Rollback</summary>
		/// <summary>Restores the system to its state before the install method executed</summary>
		/// <param name="savedState">IDictionary containing the current state of the computer</param>
		/// <returns />
		public override void Rollback(IDictionary savedState)
		{
			var contextLogger = new ContextLogger(this.Context);
			try
			{
				base.Rollback(savedState);

				ScanListenerCollections(contextLogger, AssemblyConfigFileName, ctxListener =>
				{
                    using (ctxListener)
                    {
                        ctxListener.Uninstall(contextLogger);
                    }
                });
			}
			catch(Exception ex)
			{
				// Rollback failures are traced and swallowed, so rollback itself never throws.
				TraceModules.System.TraceError(ex.ToString());
			}
		}

		/// <summary>Overrides Uninstall</summary>
		/// <summary>Prepares the installer to delete an application that was previously installed with the associated installer</summary>
		/// <param name="savedState">IDictionary containing the current state of the computer</param>
		/// <returns />
		public override void Uninstall(IDictionary savedState)
		{
			// Mirrors the static Uninstall: live non-console listeners are disposed before the
			// configured ones are uninstalled.
			var contextLogger = new ContextLogger(this.Context);
			try
			{
				base.Uninstall(savedState);

				// Cleanup running instance
				var tls = new System.Diagnostics.TraceListener[System.Diagnostics.Trace.Listeners.Count];
				System.Diagnostics.Trace.Listeners.CopyTo(tls, 0);
				for (int i = tls.Length - 1; i >= 0; i--)
				{
					var tl = tls[i] as CtxTraceListener;
					if (tl == null) continue;

					if (tl is ConsoleProvider) continue;

					tl.Dispose();
					System.Diagnostics.Trace.Listeners.Remove(tl);
				}

                ScanListenerCollections(contextLogger, AssemblyConfigFileName, ctxListener =>
                {
                    using (ctxListener)
                    {
                        ctxListener.Uninstall(contextLogger);
                    }
				});
			}
			catch (Exception ex)
			{
                contextLogger.LogMessage(ex.ToString());
				throw;
			}
		}

		#region PRIVATE INSTAL UTILITY METHODS

		/// <summary>
		/// Best-effort removal of this assembly's .config; errors are only traced.
		/// </summary>
		private void DeleteConfigFile()
		{
			string appConfigFile = AssemblyConfigFileName;
			if (File.Exists(appConfigFile))
			{
				try
				{
					File.Delete(appConfigFile);
				}
				catch (Exception ex)
				{
					TraceModules.System.TraceError(ex.ToString());
				}
			}
		}

        /// <summary>
        /// Sections are visited in order: trace listeners, then shared listeners, then each
        /// source's listeners. An entry that carries a type in more than one section is created and
        /// acted on once per section.
        /// </summary>
        private static void ScanListenerCollections(IInstallerLogger logger, string appConfigFile, ActionToExecute action)
		{
			if (string.IsNullOrEmpty(appConfigFile))
			{
				throw new ArgumentException("cannot be empty", "appConfigFile");
			}

			logger.LogMessage();
			logger.LogMessage("appConfigFile = {0}", appConfigFile);

			// Open XmlDocument for Read-Write access.
			var doc = new XmlDocument();
			try
			{
				// A missing file or directory means there is nothing to scan, so the method
				// returns without error.
				doc.Load(appConfigFile);
			}
			catch (DirectoryNotFoundException)
			{
				// ignore
				return;
			}
			catch (FileNotFoundException)
			{
				// ignore
				return;
			}

			XmlNode node;
			
			//
			// Scan listeners directly (pending removal the collection element)
			//

			// Locate collection
			node = doc.DocumentElement.SelectSingleNode(
				"/configuration/system.diagnostics/trace/listeners");

			// Process Child Nodes
			if (node != null && node.ChildNodes != null)
			{
                ScanListenerChildNodes(logger, node.ChildNodes, action);
			}

			//
			// Scan shared listeners
			//

			// Locate collection
			node = doc.DocumentElement.SelectSingleNode(
				"/configuration/system.diagnostics/sharedListeners");

			// Process Child Nodes
			if (node != null && node.ChildNodes != null)
			{
				ScanListenerChildNodes(logger, node.ChildNodes, action);
			}

            //
			// Scan listeners included in sources
			//

			// Locate collection
			node = doc.DocumentElement.SelectSingleNode(
				"/configuration/system.diagnostics/sources");

			// Process Child Nodes
			if (node != null && node.ChildNodes != null)
			{
				foreach (XmlNode childNode in node.ChildNodes)
				{
					if (!(childNode is XmlElement)) continue;

					var listenerNode = childNode.SelectSingleNode("listeners");
					if (listenerNode == null) continue;

					ScanListenerChildNodes(logger, listenerNode.ChildNodes, action);
				}
			}
		}

        /// <summary>
        /// An element is acted on only when it has a type attribute, the type resolves and belongs
        /// to this assembly, and it has a name. Type.GetType returns null for unresolvable names,
        /// so those entries are skipped.
        /// </summary>
        private static void ScanListenerChildNodes(IInstallerLogger logger, XmlNodeList listenersNodeList, ActionToExecute action)
        {
            foreach (XmlNode childNode in listenersNodeList)
            {
                if (!(childNode is XmlElement)) continue;

                var type = childNode.Attributes["type"];
                if (type == null) continue;

                Type listenerType = Type.GetType(type.Value);
                if (null == listenerType ||
                    listenerType.Assembly != Assembly.GetExecutingAssembly()) continue;

                var name = childNode.Attributes["name"];
                if (name == null) continue;

                var ctxListener = CreateCtxTaceListener(logger, childNode, name.Value, listenerType);
                if (null == ctxListener) continue;
                action(ctxListener);
            }
        }

		/// <summary>
		/// A listener is built from initializeData and name; for a CtxTraceListener, its supported
		/// attributes are copied from the XML node before it is initialized.
		/// </summary>
		private static CtxTraceListener CreateCtxTaceListener(IInstallerLogger logger, XmlNode listenerNode, string name, Type type)
		{
			logger.LogMessage();
			logger.LogMessage("{0}:", name);

			// Create Listener
			TraceListener tl;
			var initializeData = listenerNode.Attributes["initializeData"];
			if (initializeData != null)
			{
				logger.LogMessage("initializeData = {0}", initializeData.Value);
				// With initializeData present, the type must have a constructor that takes one
				// string.
				tl = (TraceListener)Activator.CreateInstance(type, initializeData.Value);
			}
			else
			{
				tl = (TraceListener)Activator.CreateInstance(type);
			}

			tl.Name = name;

			var ctxListener = tl as CtxTraceListener;
			if (null != ctxListener)
			{
				// Update Listener attributes
				var attributeNames = ctxListener.InternalGetSupportedAttributes();
				// Attributes are replaced only when the listener declares which ones it supports,
				// and only those present on the node are copied.
				if (attributeNames != null)
				{
					ctxListener.Attributes.Clear();
					foreach (var attributeName in attributeNames)
					{
						var value = listenerNode.Attributes[attributeName];
						if (value == null) continue;
						ctxListener.Attributes.Add(attributeName, value.Value);
						logger.LogMessage("Attributes[\"{0}\"] = {1}", attributeName, value.Value);
					}
				}

				// Force listener initialization
				ctxListener.InitializeListenerIfNeeded();

				logger.LogMessage("ModuleGuid = {0}", ctxListener.ModuleGuid);

				return ctxListener;
			}

			// Listeners that are not CtxTraceListener are disposed and reported as null, so
			// callers skip them.
			tl.Dispose();
			return null;
		}

		#endregion
	}
}
