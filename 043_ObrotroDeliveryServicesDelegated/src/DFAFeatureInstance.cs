/*
 * Represents a web feature instance for delegated forms authentication. After deployment it
 * rewrites the parent web application's web.config, replacing each non-empty trustedClient
 * passphrase attribute with the value DFAProtectedData.Protect returns for it. PostDeployUpdate
 * first runs the base update, then finds the web application through FindWebApplication. It stops
 * early, only writing a trace, when the version range is excluded, when no web application,
 * web.config or trustedClient element is found. Any exception is traced and swallowed, so the
 * deployment goes on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.Configuration;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.FeatureInstance
{
    public class DFAFeatureInstance : Framework.Web.Feature.Web.WebFeatureInstance
    {
        public DFAFeatureInstance(Guid instanceId, Guid classId, Guid parentInstanceId, InstanceProperties data, bool deployed, IList<Framework.Feature.FeatureDependency> additionalDependencies)
            : base(instanceId, classId, parentInstanceId, data, deployed, additionalDependencies)
        {

        }

        public override void PostDeployUpdate(Version upgradingFrom, Version upgradingTo, Dictionary<string, object> properties)
        {
            Trace.WriteLine("Delegated Forms Authentication::PostDeployUpdate: Start");

            base.PostDeployUpdate(upgradingFrom, upgradingTo, properties);

            // The step runs only when upgradingFrom is above 2.5 and upgradingTo is above 2.6; for
            // example, 2.6 to 2.7 runs, while 2.5 to 3.0 returns here.
            if (upgradingFrom <= new Version(2, 5) || upgradingTo <= new Version(2, 6))
            {
                Trace.WriteLine(string.Format("Delegated Forms Authentication::PostDeployUpdate: Nothing to do when upgrading {0} to {1}",upgradingFrom, upgradingTo));
                return;
            }

            try
            {
                //find the web application
                var wa = FindWebApplication(this);

                if (wa == null)
                {
                    Trace.WriteLine("Delegated Forms Authentication::PostDeployUpdate: Could not find the parent web application, do nothing...");
                    return;
                }


                // The web application is cast to IConfigurableFeatureInstance to read its Path; if
                // it does not implement that interface, the cast throws and the catch below traces
                // it.
                var webConfig = Path.Combine(((IConfigurableFeatureInstance)wa).Path, "web.config");
                if (!File.Exists(webConfig))
                {
                    Trace.WriteLine(string.Format("Delegated Forms Authentication::PostDeployUpdate: Config file does not exist: {0}",webConfig));
                    return;
                }

                var protectedData = new DFAProtectedData(webConfig);

                var xmlDocument = new XmlDocument();
                // With a null resolver, the load resolves no external DTDs or entities named in
                // the config file.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(webConfig);

                var trustedClientNodes = xmlDocument.SelectNodes("/configuration/obrotro.deliveryservices/ralbeTia/trustedClients/trustedClient");
                if (trustedClientNodes == null || trustedClientNodes.Count == 0)
                {
                    Trace.WriteLine("Delegated Forms Authentication::PostDeployUpdate: No trusted clients found, do nothing...");
                    return;
                }

                foreach (XmlElement clientXmlNode in trustedClientNodes)
                {
                    var passPhase = clientXmlNode.GetAttribute("passphrase");
                    // An absent attribute and an empty attribute both read as an empty string, so
                    // those clients keep their element unchanged.
                    if (string.IsNullOrEmpty(passPhase)) continue;

                    clientXmlNode.SetAttribute("passphrase", protectedData.Protect(passPhase));
                }
                // Saving happens once, after the loop, so an exception from Protect on any client
                // leaves the file on disk untouched.
                xmlDocument.Save(webConfig);
                Trace.WriteLine(string.Format("Delegated Forms Authentication::PostDeployUpdate: Config file was updated: {0}",webConfig));
            }
            catch (System.Exception ex)
            {
                Trace.WriteLine(string.Format("Delegated Forms Authentication::PostDeployUpdate:A non fatal error occurred during for upgrade. {0}",ex));
            }
        }
        
    }
}
