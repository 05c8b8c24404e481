using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Obrotro.SmartChecks.CheckObjectModel;
using Obrotro.SmartChecks.Reporting;
using Xunit;

namespace SmartChecks.Tests.CheckObjectModel
{
    /// <summary>The part's cmdlets, run in pwsh on the built module.</summary>
    public class CheckObjectModelCmdletTests
    {
        static string[] Pwsh(string commands)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var script = Path.Combine(Path.GetTempPath(), "com-" + Guid.NewGuid().ToString("N") + ".ps1");
            File.WriteAllText(script, "Import-Module '" + Path.Combine(built, "Obrotro.SmartChecks.CheckObjectModel.dll") + "'\n" + commands);
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"), "-NoProfile -NonInteractive -File \"" + script + "\"")
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (var pwsh = Process.Start(start))
            {
                var error = pwsh.StandardError.ReadToEndAsync();
                var output = pwsh.StandardOutput.ReadToEnd();
                Assert.True(pwsh.WaitForExit(120000));
                File.Delete(script);
                Assert.True(pwsh.ExitCode == 0 && error.Result == "", error.Result);
                return output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.TrimEnd('\r')).ToArray();
            }
        }

        [Fact]
        public void TargetsAndAlertsAreLinkedThroughReferences()
        {
            var lines = Pwsh(@"
$m = New-Machine sf1.example.com -XdRoles DDC,SF -XdSiteId 5b0c1d47-0d43-4ad4-9c39-0b2f5ad3c7a1
$s = New-XdSite -ConfigId 0f6a3a52-1d7e-4a0c-bb12-7f1d9e5b8c11 -Name ' '
$c = New-XdMcat 2c7e9b40-55a1-4f0e-8d2c-6a9b1e3f4d22 'Catalog A'
$r = New-Result
Add-AlertsOnTarget $r (New-Alert 11111111-1111-1111-1111-111111111111 @{ disk = 'C:' }) $m,$s,$c
Clear-AlertsOnTarget $r (New-Alert 22222222-2222-2222-2222-222222222222) $c
$r.ToJson()
$x = New-Reference $m; $y = New-Reference -Reference $x
$x -join ','; $y -join ','
try { Add-AlertsOnTarget $r (New-Alert ([guid]::NewGuid())) (New-Alert ([guid]::NewGuid())) } catch { 'rejected: ' + $_.Exception.Message }");
            var json = JObject.Parse(lines[0]);
            var machine = (JObject)json["machines"];
            Assert.Equal("sf1.example.com", (string)machine["fqdn"]);
            Assert.Equal(new[] { "ddc", "sf" }, machine["xdRoles"].Select(r => (string)r));
            Assert.Equal("0f6a3a52-1d7e-4a0c-bb12-7f1d9e5b8c11", (string)json["xdSites"]["configId"]);
            Assert.Null(json["xdSites"]["name"]);
            Assert.Null(json["xdSites"]["id"]);
            Assert.Equal("Catalog A", (string)json["xdMcats"]["name"]);
            var alerts = json["alerts"].ToArray();
            Assert.Equal("C:", (string)alerts[0]["data"]["disk"]);
            var refs = json["refs"].Select(r => r.Select(n => (int)n).ToArray()).ToArray();
            Assert.Equal(2, refs.Length);
            // Own number, the three targets, then the raised alert.
            Assert.Equal(new[] { (int)json["activateAlerts"], (int)machine["ref"], (int)json["xdSites"]["ref"], (int)json["xdMcats"]["ref"], (int)alerts[0]["ref"] }, refs[0]);
            Assert.Equal(new[] { (int)json["deactivateAlerts"], (int)json["xdMcats"]["ref"], (int)alerts[1]["ref"] }, refs[1]);

            var x = lines[1].Split(',').Select(int.Parse).ToArray();
            var y = lines[2].Split(',').Select(int.Parse).ToArray();
            Assert.Equal(new[] { x[0], (int)machine["ref"] }, x);
            Assert.Equal(x[0], y[1]);
            Assert.StartsWith("rejected: Target argument contains element(s) of unsupported type", lines[3]);
        }

        [Fact]
        public void AnalysisResultsBecomeHtmlReports()
        {
            var lines = Pwsh(@"
$m = New-Machine vda1.example.com
$a1 = New-Alert 11111111-1111-1111-1111-111111111111
$a2 = New-Alert 22222222-2222-2222-2222-222222222222
$a3 = New-Alert 33333333-3333-3333-3333-333333333333
$r = New-AlertAnalysisResult $m $a1,$a2 $a3
(ConvertTo-HtmlReport 'VDA Check' 44444444-4444-4444-4444-444444444444 vda1 $r @{ '11111111-1111-1111-1111-111111111111' = 'Disk is full' }) -replace '\s', ''
(ConvertTo-HtmlReport 'VDA Check' 44444444-4444-4444-4444-444444444444 vda1 (New-AlertAnalysisResult $m -AlertsToClear $a3)) -replace '\s', ''");
            Assert.Equal(2, lines.Length);
            string Rows(string html) => string.Join(";", Regex.Matches(html, "<tr><td>([^<]*)</td><td>([^<]*)</td></tr>").Cast<Match>().Select(m => m.Groups[1].Value + "=" + m.Groups[2].Value));
            Assert.Contains("<h1>VDACheck</h1>", lines[0]);
            Assert.Contains("<th>Site</th><td>44444444-4444-4444-4444-444444444444</td>", lines[0]);
            Assert.Contains("<th>Alertsraised</th><td>2</td>", lines[0]);
            Assert.Equal("22222222-2222-2222-2222-222222222222=Failed;33333333-3333-3333-3333-333333333333=Passed;Diskisfull=Failed", Rows(lines[0]));
            // A result with one alert holds it bare.
            Assert.Contains("<th>Alertsraised</th><td>0</td>", lines[1]);
            Assert.Equal("33333333-3333-3333-3333-333333333333=Passed", Rows(lines[1]));
        }
    }

    /// <summary>The rules the cmdlets rest on: the dictionary view, the property conversions, references and the report.</summary>
    public class CheckObjectModelRuleTests
    {
        static readonly Guid A = new Guid("aaaaaaaa-0000-0000-0000-000000000001"), B = new Guid("bbbbbbbb-0000-0000-0000-000000000002");

        [Fact]
        public void DictionaryViewGuardsReadonlyHiddenAndUnknownProperties()
        {
            var alert = new Alert(A) { Data = new Hashtable { { "k", 1 } }, Result = "Failed" };
            IDictionary d = alert;
            Assert.Equal(A, d["ALRTID"]);
            Assert.Throws<InvalidOperationException>(() => d["alrtId"] = B);
            Assert.Throws<NotSupportedException>(() => d["ref"]);
            Assert.Throws<NotSupportedException>(() => d["other"]);
            Assert.Throws<ArgumentException>(() => d.Add("result", "Passed"));
            Assert.False(d.Contains("ALRTID"));
            Assert.Equal(new object[] { "alrtId", "data", "ref", "result" }, d.Cast<DictionaryEntry>().Select(e => e.Key));
            var entries = d.GetEnumerator();
            Assert.True(entries.MoveNext());
            Assert.Equal(new DictionaryEntry("alrtId", A), entries.Current);
            d.Clear();
            Assert.Equal(new object[] { "alrtId", "ref" }, d.Keys.Cast<object>());
            d.Add("result", "Passed");
            Assert.Equal("Passed", alert.Result);
        }

        [Fact]
        public void PropertiesConvertOrRejectValues()
        {
            var m = new Machine("m1") { XdRoles = (Machine.Roles)0x43 };
            IDictionary d = m;
            Assert.Equal(Machine.Roles.DDC | Machine.Roles.VDA, m.XdRoles);
            d["xdroles"] = "ls, pvs";
            Assert.Equal(new[] { "ls", "pvs" }, (string[])d["xdRoles"]);
            d["xdRoles"] = 0;
            Assert.False(d.Contains("xdRoles"));
            Assert.Equal(Machine.Roles.NONE, m.XdRoles);

            d["xdSiteId"] = A.ToString();
            Assert.Equal(A, m.XdSiteId);
            d["xdSiteId"] = Guid.Empty;
            Assert.Null(m.XdSiteId);
            Assert.Throws<ArgumentException>(() => d["xdSiteId"] = 5);
            Assert.Throws<ArgumentException>(() => new Machine(" "));
            Assert.Null(new XdMcat(A) { Name = "  " }.Name);
            Assert.Throws<ArgumentException>(() => new XdSite(null, Guid.Empty, null));

            var alert = new Alert(A) { Data = new { Disk = "C:" } };
            Assert.Throws<ArgumentException>(() => alert.Data = 5);
            Assert.Throws<ArgumentException>(() => alert.Data = "text");
            Assert.Throws<ArgumentException>(() => alert.Data = new object());
        }

        [Fact]
        public void ReferencesKeepTheirOwnNumberAndOneLink()
        {
            var m = new Machine("m1");
            var x = Reference.CreateWithEntity(m);
            x.Add(m);
            x.Add(x);
            Assert.Equal(2, x.Count());
            Assert.Throws<InvalidOperationException>(() => x.Remove(m));
            var a = new Alert(A);
            x.Add(a);
            x.Remove(m);
            Assert.Equal(2, x.Count());
            Assert.Throws<ArgumentNullException>(() => Reference.CreateWithReference(null));
        }

        [Fact]
        public void ReportMarksAlertsReachableFromActivatedReferences()
        {
            var m = new Machine("m1");
            var raised = new Alert(A);
            var sameIdCleared = new Alert(A);
            var cleared = new Alert(B);
            var result = new Result();
            result.DeactivateAlertsOnTarget(new[] { sameIdCleared, cleared }, m);
            // The alert is reached only through a reference inside the activated one.
            var inner = Reference.CreateWithEntity(raised);
            var outer = Reference.CreateWithReference(inner);
            result.Alerts.Add(raised);
            result.Refs.Add(inner);
            result.Refs.Add(outer);
            result.ActivateAlerts.Add(outer);

            var report = JObject.Parse(Report.GenerateJson("Check", A, "m1", result, new Hashtable { { B.ToString(), "Zz last" } }));
            Assert.Equal(1, (int)report["summary"]["numberOfAlertsRaised"]);
            Assert.Equal(new[] { A + "=True", "Zz last=False" }, report["details"].Select(r => r["alert"] + "=" + r["isActive"]));

            // The shape a result has once read back from JSON: several activated roots as an array.
            var raw = new Hashtable
            {
                { "alerts", new IDictionary[] { new Hashtable { { "alrtId", A }, { "ref", 3 } }, new Hashtable { { "alrtId", B }, { "ref", 4 } } } },
                { "refs", new[] { new[] { 10, 1, 3 }, new[] { 11, 1, 4 } } },
                { "activateAlerts", new[] { 10, 11 } },
            };
            report = JObject.Parse(Report.GenerateJson("Check", A, "m1", raw));
            Assert.Equal(2, (int)report["summary"]["numberOfAlertsRaised"]);
        }
    }
}
