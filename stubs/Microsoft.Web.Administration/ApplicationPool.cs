// Stand-in for Microsoft.Web.Administration's ApplicationPool (IIS): an <add> element of
// system.applicationHost/applicationPools. No worker process service runs here: a pool's state
// starts from its autoStart setting and Start/Stop change it in memory only; it has no workers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public class ApplicationPool : ConfigurationElement
    {
        internal ApplicationPool(XElement element) : base(element)
        {
            State = AutoStart ? ObjectState.Started : ObjectState.Stopped;
        }

        public string Name => (string)this["name"];

        public bool AutoStart
        {
            get { return Get("autoStart", true, bool.Parse); }
            set { this["autoStart"] = value; }
        }

        public ManagedPipelineMode ManagedPipelineMode
        {
            get { return Get("managedPipelineMode", ManagedPipelineMode.Integrated, ParseEnum<ManagedPipelineMode>); }
            set { this["managedPipelineMode"] = value; }
        }

        public string ManagedRuntimeVersion
        {
            get { return Get("managedRuntimeVersion", "v4.0", text => text); }
            set { this["managedRuntimeVersion"] = value; }
        }

        public ApplicationPoolCpu Cpu => new ApplicationPoolCpu(GetChild("cpu"));

        public ApplicationPoolProcessModel ProcessModel => new ApplicationPoolProcessModel(GetChild("processModel"));

        public ApplicationPoolRecycling Recycling => new ApplicationPoolRecycling(GetChild("recycling"));

        public ObjectState State { get; private set; }

        public List<WorkerProcess> WorkerProcesses { get; } = new List<WorkerProcess>();

        public ObjectState Start()
        {
            return State = ObjectState.Started;
        }

        public ObjectState Stop()
        {
            return State = ObjectState.Stopped;
        }
    }

    public class ApplicationPoolCollection : List<ApplicationPool>
    {
        private readonly XElement pools;

        internal ApplicationPoolCollection(XElement pools) : base(pools.Elements("add").Select(element => new ApplicationPool(element)))
        {
            this.pools = pools;
        }

        public ApplicationPool this[string name] => this.FirstOrDefault(pool => string.Equals(pool.Name, name, StringComparison.OrdinalIgnoreCase));

        public ApplicationPool Add(string name)
        {
            var element = new XElement("add", new XAttribute("name", name));
            pools.Add(element);
            var pool = new ApplicationPool(element);
            Add(pool);
            return pool;
        }
    }

    public class ApplicationPoolCpu
    {
        private readonly ConfigurationElement element;

        internal ApplicationPoolCpu(ConfigurationElement element)
        {
            this.element = element;
        }

        public ProcessorAction Action
        {
            get { return element.Get("action", ProcessorAction.NoAction, ConfigurationElement.ParseEnum<ProcessorAction>); }
            set { element["action"] = value; }
        }

        public long Limit
        {
            get { return element.Get("limit", 0L, long.Parse); }
            set { element["limit"] = value; }
        }

        public TimeSpan ResetInterval
        {
            get { return element.Get("resetInterval", TimeSpan.FromMinutes(5), TimeSpan.Parse); }
            set { element["resetInterval"] = value; }
        }
    }

    public class ApplicationPoolProcessModel
    {
        private readonly ConfigurationElement element;

        internal ApplicationPoolProcessModel(ConfigurationElement element)
        {
            this.element = element;
        }

        public ProcessModelIdentityType IdentityType
        {
            get { return element.Get("identityType", ProcessModelIdentityType.ApplicationPoolIdentity, ConfigurationElement.ParseEnum<ProcessModelIdentityType>); }
            set { element["identityType"] = value; }
        }

        public string UserName
        {
            get { return element.Get("userName", string.Empty, text => text); }
            set { element["userName"] = value; }
        }

        public string Password
        {
            get { return element.Get("password", string.Empty, text => text); }
            set { element["password"] = value; }
        }

        public TimeSpan IdleTimeout
        {
            get { return element.Get("idleTimeout", TimeSpan.FromMinutes(20), TimeSpan.Parse); }
            set { element["idleTimeout"] = value; }
        }

        public TimeSpan StartupTimeLimit => element.Get("startupTimeLimit", TimeSpan.FromSeconds(90), TimeSpan.Parse);

        public TimeSpan ShutdownTimeLimit => element.Get("shutdownTimeLimit", TimeSpan.FromSeconds(90), TimeSpan.Parse);
    }

    public class ApplicationPoolRecycling
    {
        internal ApplicationPoolRecycling(ConfigurationElement element)
        {
            PeriodicRestart = new ApplicationPoolPeriodicRestart(element.GetChild("periodicRestart"));
        }

        public ApplicationPoolPeriodicRestart PeriodicRestart { get; }
    }

    public class ApplicationPoolPeriodicRestart
    {
        private readonly ConfigurationElement element;

        internal ApplicationPoolPeriodicRestart(ConfigurationElement element)
        {
            this.element = element;
            Schedule = new ScheduleCollection(element.GetCollection("schedule"));
        }

        public TimeSpan Time
        {
            get { return element.Get("time", TimeSpan.FromMinutes(1740), TimeSpan.Parse); }
            set { element["time"] = value; }
        }

        public ScheduleCollection Schedule { get; }
    }

    /// <summary>
    /// The times of day a pool restarts: add elements with a value attribute.
    /// </summary>
    public class ScheduleCollection
    {
        private readonly ConfigurationElementCollection collection;

        internal ScheduleCollection(ConfigurationElementCollection collection)
        {
            this.collection = collection;
        }

        public void Clear()
        {
            collection.Element.RemoveNodes();
        }

        public void Add(TimeSpan time)
        {
            var entry = collection.CreateElement("add");
            entry["value"] = time;
            collection.Add(entry);
        }
    }

    public class WorkerProcess
    {
        public int ProcessId { get; internal set; }
    }

    public enum ManagedPipelineMode
    {
        Integrated,
        Classic
    }

    public enum ProcessorAction
    {
        NoAction,
        KillW3wp,
        Throttle,
        ThrottleUnderLoad
    }

    public enum ProcessModelIdentityType
    {
        LocalSystem,
        LocalService,
        NetworkService,
        SpecificUser,
        ApplicationPoolIdentity
    }
}
