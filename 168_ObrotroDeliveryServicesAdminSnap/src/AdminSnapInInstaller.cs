/*
 * Lets installer tools register this assembly's snap-ins with the management console.
 */
using System.ComponentModel;
using Microsoft.ManagementConsole;

namespace Obrotro.DeliveryServices.Admin.SnapIn
{
/// <summary>
/// RunInstaller(true) makes installutil pick up this class; the base does the work.
/// </summary>
[RunInstaller(true)]
public class AdminSnapInInstaller : SnapInInstaller
{
}
}
