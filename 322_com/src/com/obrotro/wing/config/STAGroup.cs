using System;
using System.Collections.Generic;

namespace com.obrotro.wing.config
{
    /// <summary>
    /// The secure ticket authorities of a gateway, tried in order or load balanced, with how long
    /// a failed one is bypassed.
    /// </summary>
    public class STAGroup
    {
        public STAGroup()
        {
            this.StaURLs = new List<STAElement>();
        }

        public List<STAElement> StaURLs { get; private set; }

        public bool UseLoadBalancing { get; set; }

        /// <summary>How long a failed authority is passed over.</summary>
        public TimeSpan BypassDuration { get; set; }
    }

    /// <summary>
    /// One secure ticket authority of a group.
    /// </summary>
    public class STAElement
    {
        public STAElement()
        {
        }

        public STAElement(string staUrl)
        {
            this.StaUrl = staUrl;
        }

        public string StaUrl { get; set; }

        public bool StaValidationEnabled { get; set; }

        public string StaValidationSecret { get; set; }
    }
}
