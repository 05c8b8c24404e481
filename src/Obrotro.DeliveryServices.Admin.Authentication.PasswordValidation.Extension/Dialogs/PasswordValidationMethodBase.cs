// The admin console's password validation method base: one validation method of an authentication
// service (name, display text, configuration, validity and saving) for its site and the stores using it.
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.Extension.Dialogs
{
    public abstract class PasswordValidationMethodBase
    {
        protected PasswordValidationMethodBase(string name, string displayName)
        {
            Name = name;
            DisplayName = displayName;
        }

        public string Name { get; private set; }

        public string DisplayName { get; private set; }

        public string Description { get; protected set; }

        public IISSiteDetails IisSiteDetails { get; set; }

        public IList<StoreSiteSummary> StoresUsingAuth { get; set; }

        public bool IsModified { get; protected set; }

        public virtual bool IsConfigurable
        {
            get { return false; }
        }

        public virtual void Configure()
        {
        }

        public abstract void SaveChanges();

        public abstract bool IsValid(out string reason);
    }
}
