/*
 * Decides which collectors run for a package and reads per-collector settings from the context's
 * "Collect" entry, a JSON string deserialized into CollectorParameters on each call.
 * IsCollectorEnabled is the gate. For CallHome it reads the per-collector flags; for every other
 * collect type it defers to IsCollector, which checks the role probes of RalveVanVdaCollector and
 * RalveVanStoreFrontCollector. GetRtopLogTargetUsers and GetTraceDuration read the same JSON for
 * the sfb and trace collectors. Each of them returns an empty or zero default when the entry is
 * absent.
 */
namespace Telemetry.Collection
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Telemetry.HeaderGeneration;

    public static class CollectorParameterParser
    {
        internal static bool IsVdaCeipCollector(string collectorId)
        {
            // "storefront" is in this list as well, so it counts as a VDA CEIP id too. In
            // IsCollector it therefore passes when either role probe returns true.
            string[] vdaCeipParameterNames = new string[] { "sysinfo", "VdaCEIP", "storefront"};
            return vdaCeipParameterNames.Any(s => s==collectorId);
        }

        internal static bool IsStoreFrontCeipCollector(string collectorId)
        {
            return collectorId == "storefront";
        }

        /// <summary>
        /// For CollectType CallHome, the sysinfo, VdaCEIP and storefront collectors are never enabled;
        /// they only run under Ceip and only when IsCollector agrees.
        /// </summary>
        public static bool IsCollectorEnabled(string collectorId, PackageContext context)
        {
            // This branch covers only ids outside the CEIP set. A CEIP id such as "sysinfo" under
            // CallHome falls to the else branch and gets false, because the type is not Ceip.
            if (context.CollectType == CollectTypeEnum.CallHome && !IsVdaCeipCollector(collectorId) && !IsStoreFrontCeipCollector(collectorId))
            {
                // With no Collect entry every collector is on except "sfb", which needs accounts
                // that only the JSON can supply.
                if (!context.ContainsKey("Collect"))
                {
                    return
                        collectorId != LyncRtopLogCollector.CollectorId;
                }
                var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                CollectorParameters collectorParameters = serializer.Deserialize<CollectorParameters>(context["Collect"]);
                // Missing trace and file sections count as enabled. The other listed ids read
                // their section's enabled flag directly, so their sections are expected in the
                // JSON.
                switch (collectorId)
                {
                    case "wmi":
                        return collectorParameters.wmi.enabled;
                    case "process":
                        return collectorParameters.process.enabled;
                    case "registry":
                        return collectorParameters.registry.enabled;
                    case "crashreport":
                        return collectorParameters.crashreport.enabled;
                    case "header":
                        return collectorParameters.header.enabled;
                    case "trace":
                        return (collectorParameters.trace == null) || collectorParameters.trace.enabled;
                    case "localdata":
                        return collectorParameters.localdata.enabled;
                    case "sitedata":
                        return collectorParameters.sitedata.enabled;
                    case "msi":
                        return collectorParameters.msi.enabled;
                    case "file":
                        return collectorParameters.file == null || collectorParameters.file.enabled;
                    case LyncRtopLogCollector.CollectorId:
                        // sfb runs only when its section is present and enabled and names at least
                        // one account through account or accounts. These are the same fields
                        // GetRtopLogTargetUsers turns into the user list.
                        return collectorParameters.sfb != null && collectorParameters.sfb.enabled 
                            && (collectorParameters.sfb.account != null 
                            || collectorParameters.sfb.accounts != null);
                    default:
                        return true; // enabled by default
                }
            }
            else
            {
                return context.CollectType == CollectTypeEnum.Ceip && IsCollector(collectorId);
            }
        }

        internal static bool IsCollector(string collectorId)
        {
            // "header" is accepted on any machine, while CEIP ids need a matching role probe.
            // Example: with only the VDA role present, "header", "sysinfo" and "storefront" pass
            // and "wmi" fails.
            return (collectorId == "header") ||
                (new RalveVanVdaCollector().GetIsRolePresent() && IsVdaCeipCollector(collectorId)) ||
                (new RalveVanStoreFrontCollector().GetIsRolePresent() && IsStoreFrontCeipCollector(collectorId));
        }

        public static List<string> GetRtopLogTargetUsers(PackageContext context)
        {
            var accounts = new List<string>();
            if (context.ContainsKey("Collect"))
            {
                var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                CollectorParameters collectorParameters = serializer.Deserialize<CollectorParameters>(context["Collect"]);
                SfbParameter sfbPara = collectorParameters.sfb;
                if (sfbPara != null && sfbPara.enabled)
                {
                    if (sfbPara.account != null)
                    {
                        accounts.Add(sfbPara.account);
                    }
                    else if (sfbPara.accounts != null)
                    {
                        accounts = sfbPara.accounts;
                    }
                }
            }
            return accounts.Select(account => account.StartsWith(".")
                    ? System.Net.Dns.GetHostName() + account.Substring(1)
                    : account).ToList();
        }

        /// <summary>
        /// Returns trace.durationSeconds, or 0 when the Collect entry or its trace section is
        /// absent. A zero result cannot tell an explicit 0 from a missing setting.
        /// </summary>
        public static int GetTraceDuration(PackageContext context)
        {
            if (context.ContainsKey("Collect"))
            {
                var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                CollectorParameters collectorParameters = serializer.Deserialize<CollectorParameters>(context["Collect"]);
                if (collectorParameters.trace != null)
                {
                    return collectorParameters.trace.durationSeconds;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }
    }
}
