using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Framework.Tests.DeliveryServicesFramework;
using Framework.Tests.DeliveryServicesFrameworkWeb;
using Obrotro.DeliveryServices.Web.Commands;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Abstractions;
using Xunit;

namespace Framework.Tests.WebCommands
{
    /// <summary>The test's IIS manager in pwsh, keeping each site's redirect; pwsh on Linux has no NTAccount,
    /// so a pool keeps only its identity type.</summary>
    public class RedirectingIisManager : MemoryIisManager
    {
        public override IAppPool CreateAppPool(string appPoolName, string ntAccountName, string password)
        {
            var pool = new AppPoolBase { Name = appPoolName, IdentityType = ntAccountName.StartsWith("IIS APPPOOL") ? IdentityType.ApplicationPoolIdentity : IdentityType.NetworkService };
            Pools.Add(pool);
            AppPools.Add(pool);
            return pool;
        }

        public static readonly Dictionary<long, string> Redirects = new Dictionary<long, string>();
        public override string GetSiteRedirect(long siteId) => Redirects.TryGetValue(siteId, out var destination) ? destination : null;
        public override void SetSiteRedirect(long siteId, string destination) => Redirects[siteId] = destination;
    }

    /// <summary>Runs the web commands (176) in pwsh on the built module.</summary>
    public class WebCommandsTests
    {
        static string Run(string commands)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var folder = Path.Combine(Path.GetTempPath(), "dsweb-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var script = string.Join("; ",
                "Import-Module '" + typeof(IISCmdletsSnapIn).Assembly.Location + "'",
                "Add-Type -Path '" + typeof(RedirectingIisManager).Assembly.Location + "', '" + Path.Combine(built, "Obrotro.DeliveryServices.CoreUtilities.dll") + "'",
                "$folder = '" + folder + "'",
                "$c = [Activator]::CreateInstance([" + typeof(RedirectingIisManager).FullName + "].Assembly.GetType('" + typeof(FrameworkFixture).Namespace + ".MemoryFrameworkController'))",
                "$r = New-Object Obrotro.DeliveryServices.Framework.Install.DSRegistry; $r.FrameworkController = $c; $r.Path = [Obrotro.DeliveryServices.Framework.Install.DSPath]::new($folder)",
                "[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::SetRegistry($r)",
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

        // Each command reaches the IIS manager that the factory names: sites and pools listed and
        // filtered, pools added and driven (one running as its own identity restarts the host helper
        // service, which Linux lacks: the error is written and the pool kept), a path checked, the
        // suggested base URL, the site's certificate and redirect; an unknown site is an error that
        // doesn't stop the session.
        [Fact]
        public void CommandsWorkOnTheSitesAndPoolsOfTheIisManager()
        {
            var iis = "Framework.Tests.DeliveryServicesFrameworkWeb.MemoryIisManager";
            var output = Run(string.Join("; ",
                "[" + iis + "]::Reset($folder)",
                "[Obrotro.DeliveryServices.Web.IISInterfaces.Factory.IisManagerFactory]::AssemblyPath = '" + typeof(RedirectingIisManager).Assembly.Location + "'",
                "[Obrotro.DeliveryServices.Web.IISInterfaces.Factory.IisManagerFactory]::IisManagerType = '" + typeof(RedirectingIisManager).FullName + "'",
                "$key = [System.Security.Cryptography.RSA]::Create(2048)",
                "$cert = [System.Security.Cryptography.X509Certificates.CertificateRequest]::new('CN=store.example', $key, 'SHA256', [System.Security.Cryptography.RSASignaturePadding]::Pkcs1).CreateSelfSigned([datetime]::Now, [datetime]::Now.AddDays(1))",
                "[" + iis + "]::Site.Bindings.Add([Obrotro.DeliveryServices.Web.IISInterfaces.Abstractions.WebSiteBindingBase]@{ Protocol = 'https'; BaseUrl = 'https://store.example/'; Certificate = $cert })",
                "'sites ' + (Get-DSWebSite).Name + ' ' + (Get-DSWebSite -Name 'default web site').Id + ' ' + @(Get-DSWebSite -SiteId 2).Count",
                "Add-DSApplicationPool Shop 'NT AUTHORITY\\NETWORK SERVICE' 2>&1 | Show",
                "Add-DSApplicationPool Own 'IIS APPPOOL\\Own' 2>&1 | Show",
                "'pool ' + (Get-DSApplicationPool shop).Name + ' ' + @(Get-DSApplicationPool).Count",
                "Start-DSApplicationPool Shop 2>&1 | Show; Stop-DSApplicationPool Shop 2>&1 | Show",
                "'free ' + (Get-DSCanCreateWebApp 1 /Citrix/Store)",
                "'hostbase ' + (Get-DSDefaultHostbaseUrl)",
                "Get-DSDefaultHostbaseUrl -SiteId 2 2>&1 | Show",
                "'certificate ' + (Get-DSWebSiteCertificate 1).Subject",
                "Get-DSWebSiteCertificate 2 2>&1 | Show",
                "Set-DSSiteRedirect 1 https://other.example/; 'redirect ' + (Get-DSSiteRedirect 1)"));
            Assert.Equal(new[]
            {
                "sites Default Web Site 1 0",
                "error System.PlatformNotSupportedException",
                "pool Shop 2",
                "free True",
                "hostbase https://store.example/",
                "error Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions.WebSiteNotFoundException",
                "certificate CN=store.example",
                "error Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions.WebSiteNotFoundException",
                "redirect https://other.example/",
            }, output.Split('\n'));
        }

        // Piped class ids become instances under the parent, recorded with the command and the
        // snap-in's name; an unknown class is written as an error and the pipeline goes on.
        [Fact]
        public void AddWebFeatureCreatesEachPipedClassUnderTheParent()
        {
            var output = Run(string.Join("; ",
                "function NewClass($parent) { $f = New-Object Obrotro.DeliveryServices.Framework.Feature.FeatureClass; $f.Type = [guid]::NewGuid(); $f.Name = 'C' + $f.Type.ToString('N'); $f.ParentType = $parent; $f.Multiplicity = -1; $f.ClassDependencies = New-Object 'System.Collections.Generic.List[Obrotro.DeliveryServices.Framework.Feature.FeatureDependency]'; $f.DirectoryPath = $folder; $f.InstanceFactoryType = '" + typeof(RecordingInstance).FullName + "'; $f.InstanceFactoryAssemblyPath = '" + typeof(RecordingInstance).Assembly.Location + "'; $c.AddClass($f); $f }",
                "$web = NewClass ([guid]::Empty); $child = NewClass $web.Type",
                "$ro = New-Object 'System.Collections.Generic.Dictionary[string,string]'; $ro['Name'] = 'Web'",
                "$app = $c.CreateInstance($web, $null, [Obrotro.DeliveryServices.Framework.Feature.Data.InstanceProperties]::new((New-Object 'System.Collections.Generic.Dictionary[string,string]'), [Obrotro.DeliveryServices.CoreUtilities.ReadOnlyDictionary[string,string]]::new($ro)))",
                "[guid]::NewGuid(), $child.Type | Add-DSWebFeature -ParentInstanceId $app.Id.ToString() -WarningAction SilentlyContinue 2>&1 | Show | ForEach-Object { if ($_ -is [string]) { $_ } else { 'added ' + ($_.ParentInstance -eq $app.Id) + ' ' + ($_.ClassType -eq $child.Type) + ' ' + $_.ReadOnlyData['Cmdlet'] + ' ' + $_.ReadOnlyData['Snapin'] } }"));
            Assert.Equal(new[]
            {
                "error Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureClassNotFoundException",
                "added True True Add-DSWebFeature Obrotro.DeliveryServices.Web.Commands",
            }, output.Split('\n'));
        }
    }

    public class WebSiteUtilitiesTests
    {
        // The common name is read wherever it stands; a new host keeps only the scheme and a port other than the default.
        [Fact]
        public void CommonNameIsParsedAndTheHostReplaced()
        {
            Assert.Equal("example.com", WebSiteUtilities.ParseCommonName("OU=My Org Name, CN=example.com"));
            Assert.Null(WebSiteUtilities.ParseCommonName("OU=My Org Name"));
            Assert.Equal("https://new.example:8443", WebSiteUtilities.UpdateUriHost("https://old.example:8443/Citrix/Store", "new.example"));
            Assert.Equal("http://new.example", WebSiteUtilities.UpdateUriHost("HTTP://old.example:80/", "new.example"));
            Assert.Equal("ftp://old.example/", WebSiteUtilities.UpdateUriHost("ftp://old.example/", "new.example"));
            Assert.Equal("not a uri", WebSiteUtilities.UpdateUriHost("not a uri", "new.example"));
        }
    }
}
