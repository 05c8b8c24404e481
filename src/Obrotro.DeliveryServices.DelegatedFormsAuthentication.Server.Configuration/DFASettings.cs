// The suite's delegated forms authentication server settings, which the server's startup module
// registers and the forms protocol reads.
namespace Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.Configuration
{
    public class DFASettings
    {
        /// <summary>Whether a delegated forms result carries the user's group SIDs.</summary>
        public bool IncludeGroups { get; set; }
    }
}
