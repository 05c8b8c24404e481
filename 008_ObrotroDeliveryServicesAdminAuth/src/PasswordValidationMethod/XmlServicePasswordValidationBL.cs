using System;
using Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.Extension.Commands;
using Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.Extension.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.DeliveryServices.Admin.Wing.PowerShell;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.XmlService.PasswordValidationMethod
{
    /// <summary>
    /// One shared instance holds DefaultFarmset between Configure, IsValid and SaveChanges calls,
    /// so state set by one validator is seen by the others.
    /// </summary>
    public class XmlServicePasswordValidationBL : PowerShellModule, IPasswordValidationMethodBL
    {
        #region Constants

        /// <summary>
        /// Name of the PowerShell module for XmlService password validator.
        /// </summary>
        public const string ModuleName = "XmlServicePasswordValidatorModule";

        #endregion

        #region Fields

        /// <summary>
        /// Business logic for powershell "FarmsModule" 
        /// </summary>
        private readonly FarmsPowerShellModule farmsBL;

        #endregion

        public XmlServicePasswordValidationBL(ICommandRunnerFactory commandRunnerFactory)
            : base(commandRunnerFactory)
        {
            Name = ModuleName;
            ModuleFile = @"Cmdlets\XmlServiceValidatorModule.psm1";

            // Powershell module for farms business logic
            farmsBL = IoC.Resolve<IPowerShellModuleProvider>("FarmsModule") as FarmsPowerShellModule;
        }

        #region Public Methods

        /// <summary>
        /// Set the password validation method
        /// </summary>
        /// <param name="iisSiteDetails">The site details.</param>
        public void SetPasswordValidationMethod(IISSiteDetails iisSiteDetails)
        {
            if (iisSiteDetails == null)
            {
                throw new ArgumentNullException("iisSiteDetails");
            }

            // The same command name is used for the site and for each store; only the site details
            // differ.
            CommandRunnerFactory.Create().RunCommand(new RunSetPasswordValidationMethodCommand(iisSiteDetails, "Set-DSXmlServiceAuthentication"));
        }

        /// <summary>
        ///     Gets or sets default farmset to which farms are associated to
        /// </summary>
        public Farmset DefaultFarmset
        {
            get;
            set;
        }

        /// <summary>
        /// Reads the default farmset of the site, or creates a new one if there is none.
        /// </summary>
        /// <param name="iisSiteDetails">The site details.</param>
        /// <returns>The default farmset</returns>
        public Farmset UpdateDefaultFarmset(IISSiteDetails iisSiteDetails)
        {
            if (iisSiteDetails == null)
            {
                throw new ArgumentNullException("iisSiteDetails");
            }

            // A null result from the farms module is treated as "no farmset", not as an error.
            var farmset = farmsBL.GetFarmsets(iisSiteDetails);
            var defaultFarmset = farmset != null ? farmset.DefaultFarmset() : null;
            // Falls back to a fresh farmset so callers and the dialog never receive null from this
            // method.
            DefaultFarmset = defaultFarmset ?? GetNewFarmset();
            return DefaultFarmset;
        }

        /// <summary>
        ///     Updates the farm set.
        /// </summary>
        /// <param name="iisSiteDetails">The site details.</param>
        public void UpdateFarmSet(IISSiteDetails iisSiteDetails)
        {
            if (iisSiteDetails == null)
            {
                throw new ArgumentNullException("iisSiteDetails");
            }

            // Writes whatever DefaultFarmset currently holds; call UpdateDefaultFarmset first or
            // it may still be null.
            farmsBL.UpdateFarmSet(iisSiteDetails, DefaultFarmset);
        }

        #endregion

        /// <summary>
        /// Gets new farmset.
        /// </summary>
        /// <returns>Farmset</returns>
        private static Farmset GetNewFarmset()
        {
            // Defaults for a new farmset: timeouts of 30 and 6, two communication attempts, and
            // "ANY" multi-farm mode.
            return new Farmset
            {
                Name = "Default",
                FarmsetSettings =
                {
                    CommunicationTimeout = 30,
                    ConnectionTimeout = 6,
                    EnableFileTypeAssociation = true,
                    MultiFarmAuthenticationMode = "ANY",
                    PooledSockets = false,
                    ServerCommunicationAttempts = 2
                }
            };
        }
    }
}
