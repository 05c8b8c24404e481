namespace Framework.Tests.ServiceMonitorMonitor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using Obrotro.DeliveryServices.ServiceMonitor.Interfaces;
    using Obrotro.DeliveryServices.ServiceMonitor.Monitor;
    using Xunit;

    internal class ManualTimer : ITimer
    {
        public event TimerElapsedHandler Elapsed;
        public bool Enabled { get; set; }
        public long Interval { get; set; }
        public void Fire() { Elapsed(this); }
    }

    internal class ManualTimerFactory : ITimerFactory
    {
        public readonly ManualTimer Timer = new ManualTimer();
        public ITimer CreateTimer() { return Timer; }
    }

    internal class ListProvider : IServiceInfoProvider
    {
        public List<ServiceInfo> Services = new List<ServiceInfo>();
        public bool Fail;

        public IEnumerable<ServiceInfo> GetServices()
        {
            if (Fail) throw new InvalidOperationException("service manager unreachable");
            return Services;
        }
    }

    public class ServiceMonitorTests
    {
        private static string CaptureTrace(Action action)
        {
            var writer = new StringWriter();
            var listener = new TextWriterTraceListener(writer);
            Trace.Listeners.Add(listener);
            try { action(); }
            finally { Trace.Listeners.Remove(listener); }
            return writer.ToString();
        }

        [Fact]
        public void Collects_configured_services_case_insensitively_and_arms_the_timer()
        {
            var timers = new ManualTimerFactory();
            var provider = new ListProvider
            {
                Services =
                {
                    new ServiceInfo { Name = "Alpha", IsRunning = true },
                    new ServiceInfo { Name = "beta", IsRunning = false },
                    new ServiceInfo { Name = "Gamma", IsRunning = true },
                },
            };

            var monitor = new ServiceMonitor(new[] { "alpha", "BETA", "missing" }, timers, provider);

            var status = monitor.GetSFServicesStatus();
            Assert.Equal(new[] { "Alpha:running", "beta:stopped" }, status.Select(s => s.Name + ":" + s.Status));
            Assert.Equal(30000, timers.Timer.Interval);
            Assert.True(timers.Timer.Enabled);
        }

        [Fact]
        public void A_tick_replaces_the_list_and_a_failed_tick_keeps_it_logs_and_rearms()
        {
            var timers = new ManualTimerFactory();
            var provider = new ListProvider { Services = { new ServiceInfo { Name = "Alpha", IsRunning = true } } };
            var monitor = new ServiceMonitor(new[] { "Alpha" }, timers, provider);
            var first = monitor.GetSFServicesStatus();

            provider.Services[0] = new ServiceInfo { Name = "Alpha", IsRunning = false };
            timers.Timer.Enabled = false;
            timers.Timer.Fire();

            var second = monitor.GetSFServicesStatus();
            Assert.Equal("running", first.Single().Status);
            Assert.Equal("stopped", second.Single().Status);
            Assert.True(timers.Timer.Enabled);

            provider.Fail = true;
            timers.Timer.Enabled = false;
            var log = CaptureTrace(timers.Timer.Fire);

            Assert.Same(second, monitor.GetSFServicesStatus());
            Assert.True(timers.Timer.Enabled);
            Assert.Contains("[2200:1]", log);
            Assert.Contains("service manager unreachable", log);
        }

        [Fact]
        public void Wired_as_the_service_host_does_it_survives_a_host_without_a_service_manager()
        {
            // Mono on Linux has no service control manager: ServiceController.GetServices throws,
            // which the monitor logs while leaving the status list empty.
            ServiceMonitor monitor = null;
            var log = CaptureTrace(() => monitor = new ServiceMonitor(new[] { "W3SVC" }, new SystemTimerFactory(), new ServiceControllerInfoProvider()));

            Assert.Empty(monitor.GetSFServicesStatus());
            Assert.Contains("An error occurred while collecting the status of the monitored services.", log);
        }

        [Fact]
        public void SystemTimer_ticks_once_per_start_and_hands_itself_to_the_handler()
        {
            var timer = new SystemTimerFactory().CreateTimer();
            var senders = new List<ITimer>();
            timer.Elapsed += t => { lock (senders) senders.Add(t); };
            timer.Interval = 20;
            timer.Enabled = true;

            for (var waited = 0; waited < 5000 && senders.Count == 0; waited += 20)
            {
                Thread.Sleep(20);
            }
            Thread.Sleep(200);

            lock (senders)
            {
                Assert.Single(senders);
                Assert.Same(timer, senders[0]);
            }
            Assert.False(timer.Enabled);
            Assert.Equal(20, timer.Interval);
        }
    }
}
