namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Model;
    using Utils;
    using Utils.IIS;

    public static class AuthenticationProtocolHelper
    {
        public static bool IsDeployedAndEnabled(IISSiteDetails iisSiteDetails, string featureClassId)
        {
            // An empty id throws the same ArgumentNullException as a null one.
            if (String.IsNullOrEmpty(featureClassId))
            {
                throw new ArgumentNullException("featureClassId");
            }

            // get server protocols
            var ioc = IoC.Resolve<IAuthenticationBL>();
            // A null list is read as "not deployed", so this returns false instead of throwing.
            var protocols = ioc.GetProtocols(iisSiteDetails);
            if (protocols != null)
            {
                // Only the first protocol with this id is checked, and being deployed is not
                // enough: it must also be enabled.
                var protocol = protocols.FirstOrDefault(IsProtocolOfType(featureClassId));
                return protocol != null && protocol.Enabled;
            }

            return false;
        }

        public static void EnsureIsDeployedAndEnabled(AuthenticationSiteSummary authSummary, string featureClassId)
        {
            if (authSummary == null)
            {
                throw new ArgumentNullException("authSummary");
            }

            if (String.IsNullOrEmpty(featureClassId))
            {
                throw new ArgumentNullException("featureClassId");
            }

            var ioc = IoC.Resolve<IAuthenticationBL>();
            // This result is not checked for null here, unlike in IsDeployedAndEnabled.
            var protocols = ioc.GetProtocols(authSummary.IISSiteDetails);

            // this action doesn't support adding a protocol that doesn't exist
            var protocol = protocols.FirstOrDefault(IsProtocolOfType(featureClassId));
            if (protocol != null)
            {
                // make sure we have the summary itself synced with the state
                // find the auth service summary protocol
                var sumProtocol = authSummary.Protocols.FirstOrDefault(IsProtocolOfType(featureClassId));
                // The summary is brought in line with the server state before enabling, so the
                // caller's summary matches what was actually deployed.
                if (sumProtocol == null)
                {
                    sumProtocol = protocol;
                    authSummary.Protocols.Add(sumProtocol);
                }
                else
                {
                    sumProtocol.Enabled = protocol.Enabled;
                }

                // if its not enabled let us enable it
                if (!sumProtocol.Enabled)
                {
                    // Only this protocol's choice is sent, so other protocols keep their current
                    // enabled state.
                    ioc.UpdateProtocolsEnabled(authSummary.IISSiteDetails, new List<string> {sumProtocol.ProtocolChoice}, true);

                    // if it was already disabled make sure the summary is as well
                    sumProtocol.Enabled = true;
                }

                // found it
                return;
            }

            // if it doesn't have the protocol we need to update the packages
            // and redeploy. grab the existing packages with our package installed
            var packages = ioc.GetUpdatedPackages(protocols);

            // find the package for chosen protocol
            var thePackage = packages.FirstOrDefault(IsPackageOfType(featureClassId));

            // unable to find the package to install - if this happens then we deployed a set that doesn't contain the protocol
            var agPackage = thePackage as AuthenticationPackage;
            // If the updated package set has no matching authentication package, the method
            // returns without deploying or changing the summary.
            if (agPackage == null)
            {
                // unable to process and update dependencies since this
                // isn't an authentication package so we are done
                return;
            }

            // make sure its selected
            agPackage.IsSelected = true;

            // call update deployed
            ioc.UpdateDeployedProtocols(authSummary.IISSiteDetails, packages);

            // get the updated protocols, since we've done all the work
            protocols = ioc.GetProtocols(authSummary.IISSiteDetails);
            // Protocols are read again after deployment because the earlier list was taken before
            // this protocol was installed.
            protocol = protocols.FirstOrDefault(IsProtocolOfType(featureClassId));
            if (protocol != null)
            {
                // we need to find the protocol in our summary (which should have
                // all the other protocols) and then set it enabled
                var sumProtocol = authSummary.Protocols.FirstOrDefault(IsProtocolOfType(featureClassId));
                // Once found, the protocol is marked enabled in the summary without calling
                // UpdateProtocolsEnabled; only the deployment itself changed the server.
                if (sumProtocol == null)
                {
                    sumProtocol = protocol;
                    authSummary.Protocols.Add(sumProtocol);
                }

                sumProtocol.Enabled = true;
            }
        }

        /// <summary>
        /// Matching ignores case, the same way as AGPassthrough.FeatureClassId comparisons.
        /// </summary>
        private static Func<AuthenticationProtocol, bool> IsProtocolOfType(string featureClassId)
        {
            return (p) => String.Compare(p.FeatureClassId, featureClassId, StringComparison.OrdinalIgnoreCase) == 0;
        }

        private static Func<Package, bool> IsPackageOfType(string featureClassId)
        {
            return (p) => String.Compare(p.FeatureClassId, featureClassId, StringComparison.OrdinalIgnoreCase) == 0;
        }
    }
}
