using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Framework.Tests.DeliveryServicesFramework;
using Framework.Tests.DeliveryServicesFrameworkWeb;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Web.Deployment;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.DeliveryServices.WebApplication.Installer;
using Xunit;

namespace Framework.Tests.WebApplicationInstaller
{
    /// <summary>The web application feature with its IIS steps left out: pwsh on Linux has no Windows
    /// principals for the pool and event-source steps (the steps are tried in-process by WebFeatureInstanceTests).</summary>
    public class StepFreeWebApplicationInstance : WebApplicationInstance
    {
        public StepFreeWebApplicationInstance(Guid id, Guid classType, Guid parent, InstanceProperties data, bool isDeployed, IList<FeatureDependency> additionalDependencies)
            : base(id, classType, parent, data, isDeployed, additionalDependencies)
        {
        }

        public override List<DeploymentStep> GetDeploymentSteps(WebApplicationDeployer deployer) => new List<DeploymentStep>();
    }

    /// <summary>Runs the web application installer's cmdlets (250) in pwsh on the built module.</summary>
    public class WebApplicationInstallerCmdletsTests
    {
        static string Run(string commands)
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var folder = Path.Combine(Path.GetTempPath(), "dswebapp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var script = string.Join("; ",
                "Import-Module '" + typeof(WebApplicationSnapIn).Assembly.Location + "'",
                "Add-Type -Path '" + typeof(StepFreeWebApplicationInstance).Assembly.Location + "'",
                "$folder = '" + folder + "'",
                "$c = [Activator]::CreateInstance([" + typeof(MemoryIisManager).FullName + "].Assembly.GetType('" + typeof(FrameworkFixture).Namespace + ".MemoryFrameworkController'))",
                "$r = New-Object Obrotro.DeliveryServices.Framework.Install.DSRegistry; $r.FrameworkController = $c; $r.Path = [Obrotro.DeliveryServices.Framework.Install.DSPath]::new($folder)",
                "[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::SetRegistry($r)",
                "[" + typeof(MemoryIisManager).FullName + "]::Reset($folder)",
                "function NewClass($type, $factory, $parent = [guid]::Empty) { $f = New-Object Obrotro.DeliveryServices.Framework.Feature.FeatureClass; $f.Type = $type; $f.Name = 'C' + $type.ToString('N'); $f.ParentType = $parent; $f.Multiplicity = -1; $f.ClassDependencies = New-Object 'System.Collections.Generic.List[Obrotro.DeliveryServices.Framework.Feature.FeatureDependency]'; $f.DirectoryPath = $folder; $f.InstanceFactoryType = $factory.AssemblyQualifiedName; $c.AddClass($f); $f }",
                "function Show { process { if ($_ -is [System.Management.Automation.ErrorRecord]) { 'error ' + $_.FullyQualifiedErrorId.Split(',')[0] } else { $_ } } }",
                commands);
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"), "-NoProfile -NonInteractive -OutputFormat Text -Command -")
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardError = true, RedirectStandardOutput = true };
            start.EnvironmentVariables["TERM"] = "dumb";
            try
            {
                using (var pwsh = Process.Start(start))
                {
                    pwsh.StandardInput.WriteLine(script);
                    pwsh.StandardInput.Close();
                    var error = pwsh.StandardError.ReadToEndAsync();
                    var output = pwsh.StandardOutput.ReadToEnd();
                    Assert.True(pwsh.WaitForExit(120000));
                    Assert.True(error.Result == "", error.Result + output);
                    return output.Replace("\r", "").TrimEnd();
                }
            }
            finally
            {
                // pwsh writes its log folder under a name with backslashes, which Mono's MONO_IOMAP can't remove.
                Process.Start("rm", "-rf '" + folder + "'").WaitForExit();
            }
        }

        // The web application class must be there; bad input is refused before an instance is made,
        // -WhatIf makes none; then the instance is created by the framework with the cmdlet's settings
        // (event source defaulted) and recorded with the command and the snap-in's name.
        [Fact]
        public void AddCreatesTheWebApplicationInstanceWithItsSettings()
        {
            var output = Run(string.Join("; ",
                "Add-DSWebApplication 1 /Citrix/Store -AppPool Shop -WarningAction SilentlyContinue 2>&1 | Show",
                "$null = NewClass ([" + typeof(WebApplicationConstants).FullName + "]::WebApplicationClassID) ([" + typeof(StepFreeWebApplicationInstance).FullName + "])",
                "Add-DSWebApplication 1 Citrix -AppPool Shop -WarningAction SilentlyContinue 2>&1 | Show",
                "Add-DSWebApplication 1 /Citrix/Store -Folder relative -AppPool Shop -WarningAction SilentlyContinue 2>&1 | Show",
                "Add-DSWebApplication 1 /Citrix/Store -EventSource '' -AppPool Shop -WarningAction SilentlyContinue 2>&1 | Show",
                "Add-DSWebApplication 1 /Citrix/Store -AppPool Shop -WhatIf",
                "'instances ' + $c.FeatureInstances.Count",
                "$a = Add-DSWebApplication 1 /Citrix/Store -Folder ($folder + '/store') -AppPool Shop -DefaultDocuments index.html",
                "'added ' + $a.SiteId + ' ' + $a.VirtualPath + ' ' + ($a.ConfigLocation -eq ($folder + '/store/web.config')) + ' ' + $a.ReadOnlyData['Cmdlet'] + ' ' + $a.ReadOnlyData['Snapin']",
                "'data ' + (('EventSource', 'SiteID', 'VirtualPath', 'ApplicationPool', 'DefaultDocuments' | ForEach-Object { $a.Data[$_] }) -join ' ')"));
            Assert.Equal(new[]
            {
                "error Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureClassNotFoundException",
                "error System.Management.Automation.PSArgumentOutOfRangeException",
                "error System.Management.Automation.PSArgumentOutOfRangeException",
                "error System.Management.Automation.PSArgumentOutOfRangeException",
                "What if: Performing the operation \"Add-DSWebApplication\" on target \"Add the feature to IIS site 1 at virtual path '/Citrix/Store'\".",
                "instances 0",
                "added 1 /Citrix/Store True Add-DSWebApplication Obrotro.DeliveryServices.WebApplication.Install",
                "data WebApplication 1 /Citrix/Store Shop index.html",
            }, output.Split('\n'));
        }

        // The endpoints are read from the web application instance found by location, or above a
        // feature under it; none there is an error that doesn't stop the session. The routes are then
        // read from the application's web.config, opened through IIS (System.Web's
        // WebConfigurationManager), which pwsh lacks: that error is all that shows here.
        [Fact]
        public void GetEndpointsFindsTheWebApplicationAboveAFeature()
        {
            var output = Run(string.Join("; ",
                "$web = NewClass ([" + typeof(WebApplicationConstants).FullName + "]::WebApplicationClassID) ([" + typeof(StepFreeWebApplicationInstance).FullName + "])",
                "$child = NewClass ([guid]::NewGuid()) ([" + typeof(RecordingInstance).FullName + "]) $web.Type",
                "Get-DSEndpoints -SiteId 1 -VirtualPath /Citrix/Store 2>&1 | Show",
                "$a = Add-DSWebApplication 1 /Citrix/Store -Folder ($folder + '/store') -AppPool Shop",
                "$ro = New-Object 'System.Collections.Generic.Dictionary[string,string]'; $ro['Name'] = 'Child'",
                "$o = $c.CreateInstance($child, $a, [Obrotro.DeliveryServices.Framework.Feature.Data.InstanceProperties]::new((New-Object 'System.Collections.Generic.Dictionary[string,string]'), [Obrotro.DeliveryServices.CoreUtilities.ReadOnlyDictionary[string,string]]::new($ro)))",
                "Get-DSEndpoints -FeatureInstanceId $o.Id.ToString() 2>&1 | ForEach-Object { 'error ' + $_.FullyQualifiedErrorId.Split(',')[0] + ' ' + ($_.Exception.Message -match 'WebConfigurationManager') }"));
            Assert.Equal(new[]
            {
                "error Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureInstanceNotFoundException",
                "error System.TypeLoadException True",
            }, output.Split('\n'));
        }
    }
}
