/*
 * Holds two string settings, ConsoleEnabled and RalveVanSideBySideDeployment, as plain settable
 * properties with no logic.
 */
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Registry;
using Microsoft.Win32;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces
{
    public class MscFileData
    {
        public string ConsoleEnabled { get; set; }
        public string RalveVanSideBySideDeployment { get; set; }
    }
    
}
