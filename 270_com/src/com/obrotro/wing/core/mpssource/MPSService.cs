/*
 * Contract an MPS source exposes: its connection config, settable zone ids, a cloud-outage flag
 * and its capability list. The list is available directly or through GetCapabilities, which takes
 * a Func that produces such a list.
 */
using com.obrotro.authentication.tokens;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using System;
using System.Collections.Generic;

namespace com.obrotro.wing.core.mpssource
{
    /// <summary>
    /// Interface to be implemented by Mobilepack sources.
    /// </summary>
    ///
    public interface MPSService
    {
        MPSConnectionConfig ConnectionConfig { get; }
        List<string> ZoneIds { get; set; }
        bool InCloudOutageMode { get; set; }

        List<MPSServiceCapabilityType> GetCapabilities(Func<List<MPSServiceCapabilityType>> getter);
        
        List<MPSServiceCapabilityType> Capabilities { get; }
    }
}
