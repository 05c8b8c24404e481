// The admin console's password validation action of an authentication service: offers the validation methods
// of the loaded console extensions (their IPasswordValidationMethodFactory classes), lets the administrator
// choose and configure one, and saves it for the site and the stores using it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces.Abstractions;
using Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.Extension.Dialogs;
using Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.Extension.Interfaces;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Stores.Model;

namespace Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.Extension
{
    public class PasswordValidationAction : AuthenticationExtensionActionBase
    {
        public const string ActionId = "PasswordValidation";

        private IList<PasswordValidationMethodBase> methods;

        public PasswordValidationAction()
            : base(ActionId, "Password Validation")
        {
        }

        public PasswordValidationMethodBase SelectedMethod { get; set; }

        /// <summary>
        /// The validation methods for this site, created once, in their factories' display order.
        /// </summary>
        public IList<PasswordValidationMethodBase> Methods
        {
            get
            {
                if (methods == null)
                {
                    var site = AuthenticationSiteSummary == null ? null : AuthenticationSiteSummary.IISSiteDetails;
                    var stores = StoresUsingAuth ?? new List<StoreSiteSummary>();
                    methods = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(FactoryTypes)
                        .Select(t => (IPasswordValidationMethodFactory)Activator.CreateInstance(t))
                        .OrderBy(f => f.DisplayOrder)
                        .Select(f => f.Create(site, stores))
                        .ToList();
                }

                return methods;
            }
        }

        public override void Execute(object parameter)
        {
            using (var dialog = new MMCDialogHost<PasswordValidationDialog, PasswordValidationViewModel>())
            {
                dialog.ViewModel.WindowTitle = DisplayName;
                dialog.ViewModel.SetMethods(Methods, SelectedMethod);
                if (dialog.ShowDialog(parameter) == DialogResult.OK)
                {
                    SelectedMethod = dialog.ViewModel.SelectedMethod;
                    IsModified = true;
                }
            }
        }

        public override void SaveChanges()
        {
            if (IsModified && Enabled && SelectedMethod != null)
            {
                // A new site gets its summary only when the console saves.
                SelectedMethod.IisSiteDetails = SelectedMethod.IisSiteDetails ?? AuthenticationSiteSummary.IISSiteDetails;
                SelectedMethod.SaveChanges();
                IsModified = false;
            }
        }

        private static IEnumerable<Type> FactoryTypes(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types;
            }

            return types.Where(t => t != null && !t.IsAbstract && typeof(IPasswordValidationMethodFactory).IsAssignableFrom(t)
                                    && t.GetConstructor(Type.EmptyTypes) != null);
        }
    }
}
