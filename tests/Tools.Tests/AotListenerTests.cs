using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using Xunit;

namespace Tools.Tests.AotListener
{
    /// <summary>
    /// AotListener.exe through its Main, as the telemetry service starts it: Main ends the process
    /// itself, so each test runs it as a child process. Its listener setting is the registry value
    /// HKLM\Software\Obrotro\Telemetry[DefaultListen], which Mono keeps in files under
    /// MONO_REGISTRY_PATH, here a folder of the test's own.
    /// </summary>
    public class AotListenerTests : IDisposable
    {
        const string TraceOff = "{\"trace\":{\"enabled\":false}}";
        readonly string root = Path.Combine(Path.GetTempPath(), "aot-" + Guid.NewGuid().ToString("N"));

        public AotListenerTests() => Directory.CreateDirectory(root);

        public void Dispose() => Directory.Delete(root, true);

        Process Start(string listen, params string[] args)
        {
            var key = Directory.CreateDirectory(Path.Combine(root, "registry", "LocalMachine", "software", "obrotro", "telemetry"));
            File.WriteAllText(Path.Combine(key.FullName, "values.xml"),
                "<values><value name=\"DefaultListen\" type=\"string\">" + SecurityElement.Escape(listen) + "</value></values>");
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AotListener.exe");
            var onMono = Type.GetType("Mono.Runtime") != null;
            var info = new ProcessStartInfo(onMono ? "mono" : exe, (onMono ? "\"" + exe + "\" " : "") + string.Join(" ", args))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(root, "registry");
            return Process.Start(info);
        }

        static int Wait(Process p)
        {
            Assert.True(p.WaitForExit(30000), "the listener did not exit");
            return p.ExitCode;
        }

        [Fact]
        public void EchoesCommandsAndExitsNormallyOnExit()
        {
            using (var p = Start(TraceOff))
            {
                p.StandardInput.Write("hello\ninterrupt\nexit\n");
                p.StandardInput.Flush();
                Assert.Equal(0, Wait(p));
                Assert.Equal("Aot Listener Started\nhello\nAot listener exited normally\n",
                    p.StandardOutput.ReadToEnd().Replace("\r", ""));
            }
        }

        [Fact]
        public void ExitsWhenItsOwnerExits()
        {
            using (var owner = Process.Start(new ProcessStartInfo("sleep", "60") { UseShellExecute = false }))
            using (var p = Start(TraceOff, "-ownerProcessId", owner.Id.ToString()))
            {
                Assert.Equal("Aot Listener Started", p.StandardOutput.ReadLine());
                owner.Kill();
                Assert.Equal(3, Wait(p));
            }
        }

        [Theory]
        [InlineData(1, "-ownerProcessId")]
        [InlineData(1, "-OWNERPROCESSID", "x1")]
        [InlineData(3, "-ownerProcessId", "2147483647")]
        public void StopsBeforeTracingOnABadOrMissingOwner(int code, params string[] args)
        {
            using (var p = Start(TraceOff, args))
            {
                Assert.Equal(code, Wait(p));
                Assert.DoesNotContain("Started", p.StandardOutput.ReadToEnd());
            }
        }

        [Fact]
        public void WithTracingOnItFailsToStartWhereNoTraceSessionCanOpen()
        {
            // This machine has no kernel trace sessions (advapi32), so opening one fails.
            var persist = Path.Combine(root, "aot");
            using (var p = Start("{\"trace\":{\"persistDirectory\":\"" + persist.Replace("\\", "\\\\") + "\"}}"))
            {
                Assert.Equal(2, Wait(p));
                Assert.StartsWith("Aot Listener Failed to Start: ", p.StandardOutput.ReadToEnd());
                Assert.True(Directory.Exists(persist));
            }
        }
    }
}
