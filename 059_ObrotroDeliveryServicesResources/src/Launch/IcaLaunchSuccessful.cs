/*
 * Launch result carrying an ICA file string and logon tickets; both default to null.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
	using System.Collections.Generic;
	using com.obrotro.wing;

    public class IcaLaunchSuccessful : LaunchResult
    {
        public string IcaFile { get; set; }

        public List<Ticket> LogonTickets { get; set; }
    }
}
