using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models
{
    /// <summary>
    /// The explicit (user name and password) settings of an authentication site: trusted domains and
    /// password options, as read by GetExplicitCommonDataModelCommand.
    /// </summary>
    public class ExplicitCommonModel
    {
        public ExplicitCommonModel()
        {
            Domains = new List<string>();
            PasswordOptions = new PasswordOptions();
        }

        public IISSiteDetails IisSiteDetails { get; set; }
        public List<string> Domains { get; set; }
        public string DefaultDomain { get; set; }
        public bool ShowDomainField { get; set; }
        public PasswordOptions PasswordOptions { get; set; }
    }
}
