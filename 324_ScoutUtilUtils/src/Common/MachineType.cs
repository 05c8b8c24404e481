/*
 * Names the machine roles as strings and maps a role description to the health checks that apply
 * to it. The result is a HealthCheckData holding a comma-joined role label and a list of check
 * names. The local-machine and unknown names come from localized resources and are read on each
 * access.
 */
using System;
using ScoutUtil.Utils.HealthCheck;
using System.Collections.Generic;

namespace ScoutUtil.Utils.Common
{
    public static class MachineType
    {
        public static string MACHINE_TYPE_LOCALMACHINE { get { return Properties.Resources.MachineTypeLocalMachine; } }

        public static string MACHINE_TYPE_UNKNOWN { get { return Properties.Resources.MachineTypeUnkown; } }

        public const string MACHINE_TYPE_CONTROLLER = "Controller";

        public const string MACHINE_TYPE_WINDOWS_VDA = "Windows VDA";

        public const string MACHINE_TYPE_LINUX_VDA = "Linux VDA";

        public const string MACHINE_TYPE_STOREFRONT = "StoreFront";

        public const string MACHINE_TYPE_PVS = "Provisioning";

        public const string MACHINE_TYPE_LICENSE_SERVER = "License Server";

        public const string MACHINE_TYPE_CLI_DDC_TYPE = "DDC";

        public const string MACHINE_TYPE_CONNECTOR = "Connector";

        public static void GetApplicableChecks(string type, out HealthCheckData tempData)
        {
            List<string> list = new List<string>();
            List<string> list2 = new List<string>();
            bool flag = false;
            // Matching is a case-insensitive substring test in a fixed order, so one string may
            // select several roles; e.g. "StoreFront, Controller" gives CheckType "DDC,
            // StoreFront" with the DDC Configuration, Site Health and StoreFront checks.
            type = type.ToLower();
            if (type.Contains(MACHINE_TYPE_WINDOWS_VDA.ToLower()))
            {
                list.Add("VDA");
                list2.Add("VDA Health Check");
                flag = true;
            }
            if (type.Contains(MACHINE_TYPE_CONTROLLER.ToLower()))
            {
                list.Add(MACHINE_TYPE_CLI_DDC_TYPE);
                list2.Add("DDC Configuration Check");
                list2.Add("Site Health Check");
                flag = true;
            }
            if (type.Contains(MACHINE_TYPE_LICENSE_SERVER.ToLower()))
            {
                list.Add(MACHINE_TYPE_LICENSE_SERVER);
                list2.Add("License Server Check");
                flag = true;
            }
            if (type.Contains(MACHINE_TYPE_STOREFRONT.ToLower()))
            {
                list.Add(MACHINE_TYPE_STOREFRONT);
                list2.Add("StoreFront Check");
                flag = true;
            }
            if (flag)
            {
                tempData = new HealthCheckData(string.Join(", ", list.ToArray()), list2);
                return;
            }
            // No matching role yields null; e.g. "Linux VDA" does not contain "windows vda".
            tempData = null;
        }
    }
    /// <summary>
    /// Holds the role label and the check names built by GetApplicableChecks.
    /// </summary>
    public class HealthCheckData
    {
        public string CheckType { get; set; }
        public List<string> BindChecks { get; set; }

        public HealthCheckData(string checkType, List<string> bindChecks)
        {
            this.CheckType = checkType;
            this.BindChecks = bindChecks;
        }
    }
}
