/*
 * Design-time view model for the domains form. It passes null for both services and adds three
 * sample restriction values so the designer has entries to show. Localizable(false) marks these
 * strings as not for translation.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.Domains;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Designer
{
    [Localizable(false)]
    internal class DomainsFormDesignerViewModel : DomainsFormViewModel
    {
        public DomainsFormDesignerViewModel() : base(null, null)
        {
            DomainRestrictionValues.Add("This domain");
            DomainRestrictionValues.Add("That domain");
            DomainRestrictionValues.Add("The other domain");            
        }                               
    }
}
