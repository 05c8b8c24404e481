// Stand-in for the Windows Firewall's COM interop (NetFwTypeLib over FirewallAPI.dll): the firewall
// policy and its rules. There is no Windows Firewall here, so the rules that NetFwPolicy2Class hands
// out are one store kept in this process's memory, shared by every policy object, as the machine's
// firewall is shared by every caller.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace NetFwTypeLib
{
    public enum NET_FW_ACTION_
    {
        NET_FW_ACTION_BLOCK = 0,
        NET_FW_ACTION_ALLOW = 1,
        NET_FW_ACTION_MAX = 2
    }

    public enum NET_FW_RULE_DIRECTION_
    {
        NET_FW_RULE_DIR_IN = 1,
        NET_FW_RULE_DIR_OUT = 2,
        NET_FW_RULE_DIR_MAX = 3
    }

    public enum NET_FW_IP_PROTOCOL_
    {
        NET_FW_IP_PROTOCOL_TCP = 6,
        NET_FW_IP_PROTOCOL_UDP = 17,
        NET_FW_IP_PROTOCOL_ANY = 256
    }

    public enum NET_FW_PROFILE_TYPE2_
    {
        NET_FW_PROFILE2_DOMAIN = 1,
        NET_FW_PROFILE2_PRIVATE = 2,
        NET_FW_PROFILE2_PUBLIC = 4,
        NET_FW_PROFILE2_ALL = 2147483647
    }

    public interface INetFwRule
    {
        string Name { get; set; }
        string Description { get; set; }
        string ApplicationName { get; set; }
        int Protocol { get; set; }
        string LocalPorts { get; set; }
        NET_FW_RULE_DIRECTION_ Direction { get; set; }
        NET_FW_ACTION_ Action { get; set; }
        int Profiles { get; set; }
        bool Enabled { get; set; }
    }

    public interface INetFwRules : IEnumerable
    {
        int Count { get; }
        void Add(INetFwRule rule);
        void Remove(string name);
        INetFwRule Item(string name);
    }

    public interface INetFwPolicy2
    {
        INetFwRules Rules { get; }
    }

    public class NetFwRuleClass : INetFwRule
    {
        public NetFwRuleClass()
        {
            Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_ANY;
            Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
            Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
            Profiles = (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL;
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public string ApplicationName { get; set; }
        public int Protocol { get; set; }

        private string localPorts;

        public string LocalPorts
        {
            get { return localPorts; }
            set
            {
                // As the firewall does, ports may be given only for TCP or UDP rules.
                if (value != null && Protocol != (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP && Protocol != (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP)
                {
                    throw new ArgumentException("Ports can only be set on TCP or UDP rules.");
                }

                localPorts = value;
            }
        }

        public NET_FW_RULE_DIRECTION_ Direction { get; set; }
        public NET_FW_ACTION_ Action { get; set; }
        public int Profiles { get; set; }
        public bool Enabled { get; set; }
    }

    public class NetFwPolicy2Class : INetFwPolicy2
    {
        private static readonly RuleStore Store = new RuleStore();

        public INetFwRules Rules
        {
            get { return Store; }
        }

        private class RuleStore : INetFwRules
        {
            private readonly List<INetFwRule> rules = new List<INetFwRule>();

            public int Count
            {
                get { lock (rules) { return rules.Count; } }
            }

            public void Add(INetFwRule rule)
            {
                if (rule == null || string.IsNullOrEmpty(rule.Name))
                {
                    throw new ArgumentException("A rule needs a name.");
                }

                lock (rules)
                {
                    rules.Add(rule);
                }
            }

            /// <summary>
            /// Removes the first rule of that name; a name that no rule has is not an error.
            /// </summary>
            public void Remove(string name)
            {
                lock (rules)
                {
                    var rule = rules.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
                    if (rule != null)
                    {
                        rules.Remove(rule);
                    }
                }
            }

            /// <summary>
            /// The rule of that name; as the firewall does, an unknown name throws.
            /// </summary>
            public INetFwRule Item(string name)
            {
                lock (rules)
                {
                    var rule = rules.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
                    if (rule == null)
                    {
                        throw new System.IO.FileNotFoundException(string.Format("No firewall rule named {0}.", name));
                    }

                    return rule;
                }
            }

            public IEnumerator GetEnumerator()
            {
                lock (rules)
                {
                    return rules.ToList().GetEnumerator();
                }
            }
        }
    }
}
