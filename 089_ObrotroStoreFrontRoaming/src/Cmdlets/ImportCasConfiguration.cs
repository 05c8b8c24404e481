/*
 * Loads CAS settings from a JSON file, replaces the roaming service's CAS data with them, saves
 * it, and then saves each root-config-based feature of the site. The file is parsed before
 * anything is changed, so a missing or malformed file leaves the stored data as it was. Each piped
 * path is handled in turn, so with several paths the last one read wins, and every path after the
 * first raises the overwrite warning.
 */
using System;
using System.IO;
using System.Management.Automation;
using System.Security.Cryptography.X509Certificates;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFrontConfiguration.Model;

namespace Obrotro.StoreFront.Roaming.Cmdlets
{
    [CmdletDescription(Synopsis = "Imports a CAS .JSON configuration file to register your Stores with the Obrotro Cloud Analytics Service", 
        DetailedDescription = @"Imports a CAS .JSON configuration file downloaded from Obrotro Cloud.  
The CAS configuration file contains data that registers your Stores with the Obrotro Cloud Analytics Service (CAS).  
The CAS data is added to the roaming web.config file and is shared by all Stores in your deployment.")]
    [CmdletExample(
        ExampleName = "Import CAS data",
        ExampleCommand = "Import-STFCasConfiguration -path C:\\User\\administrator\\Desktop\\StoreFrontConfigurationFile.json",
        ExampleRemarks = "Import a CAS configuration file downloaded from Obrotro Cloud."
        )]
    [CmdletExample(
        ExampleName = "Overwrite existing CAS data",
        ExampleCommand = "Import-STFCasConfiguration -path C:\\User\\administrator\\Desktop\\StoreFrontConfigurationFile.json",
        ExampleRemarks = "Overwrite existing CAS configuration data with a different JSON file downloaded from Obrotro Cloud."
        )]
    [Cmdlet(VerbsData.Import, "STF" + ImportCasConfiguration.Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class ImportCasConfiguration : RoamingCmdletBase
    {
        public const string Noun = "CasConfiguration";

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true,
            HelpMessage = "CAS configuration file path.")]
        [ValidateNotNullOrEmpty]
        public string Path { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                var fullyQualifiedPath = Path;

                // Relative paths are joined to the PowerShell session's current location, because
                // .NET path calls would resolve them against the process directory, which need not
                // match it; for example, data.json under C:\Work becomes C:\Work\data.json.
                if (!System.IO.Path.IsPathRooted(Path))
                {
                    fullyQualifiedPath = System.IO.Path.Combine(SessionState.Path.CurrentLocation.Path, fullyQualifiedPath);
                }

                var fileParser = new JsonFileParser();

                var casConfiguration = fileParser.ParseConfigurationJson<CasConfiguration>(fullyQualifiedPath);

                // The import replaces existing data whole rather than merging it; the warning only
                // reports that this is happening.
                if(!RoamingService.CasConfiguration.IsEmpty())
                {
                    WriteWarning("You already have CAS data configured for your stores. Your existing CAS data will be updated.");
                }

                
                RoamingService.CasConfiguration = casConfiguration;
                RoamingService.Save();

                // Runs only after the roaming save has succeeded; if one feature's Save throws,
                // the roaming data stays saved and the features after it are skipped.
                foreach (var rootSubObject in FrameworkManagement.GetRootConfigBasedFeatures(new StoreServiceFactory(RoamingService.SiteId)))
                {
                    rootSubObject.Save();
                }
            }
            catch (Exception e)
            {
                LogException(e, 8, 2859, false);
                TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, e));
                WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
