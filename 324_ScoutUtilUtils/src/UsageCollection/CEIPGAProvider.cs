/*
 * Sends CEIP events to Google Analytics through a GAInsights instance made in the constructor.
 * TrackCeipEvent hands each event to a new thread and returns true at once, so callers never learn
 * whether sending worked; failures are only logged. Close flushes pending events and drops the
 * GAInsights reference.
 */
using CommonLib;
using ScoutUtil.Utils.Common;
using System;
using System.Collections.Generic;
using System.Threading;

namespace ScoutUtil.Utils.UsageCollection
{
    public class CeipGAProvider : ICeipCollector
    {
        private GAInsights ga = null;
        public CeipGAProvider(string trackId, string appName, string appVersion, string machineUUID)
        {
            if (ga == null)
            {
                ga = GAInsights.GetGAInsights(trackId, appName, appVersion, machineUUID);
            }
        }
        public bool TrackCeipEvent(string eventCategory, string eventAction, string eventLabel = null, string eventValue = null, string customKeyValPairSepByAmp = null)
        {
            CeipData data = new CeipData();
            data.EventCategory = eventCategory;
            data.EventAction = eventAction;
            data.EventLabel = eventLabel;
            data.EventValue = eventValue;
            data.CustomKeyValPairSepByAmp = customKeyValPairSepByAmp;
            // Threads created this way are foreground threads, so the process does not exit until
            // the send finishes.
            var thread = new System.Threading.Thread(ForceSendInAnotherThread);
            thread.Start(data);
            return true;
        }
        /// <summary>
        /// Once ga is null, any send thread that runs afterwards fails and only logs the error.
        /// </summary>
        public bool Close()
        {
            if (ga != null)
            {
                ga.SendPushedEvent(1);
                ga = null;
            }
            return true;
        }
        /// <summary>
        /// Custom pairs are split on '&amp;' and then on '=', so "a=1&amp;b=2" adds a→1 and b→2 to
        /// the event parameters. A pair without '=' or a key already present throws; the catch logs
        /// it and that event is not sent.
        /// </summary>
        private void ForceSendInAnotherThread(object data)
        {
            try
            {
                CeipData ceipData = (CeipData)data;
                IDictionary<string, string> parameters = ga.GetEventDictionary(ceipData.EventCategory, ceipData.EventAction, ceipData.EventLabel, ceipData.EventValue);
                if (ceipData.CustomKeyValPairSepByAmp != null)
                {
                    string[] kvpair = ceipData.CustomKeyValPairSepByAmp.Split('&');
                    foreach (string item in kvpair)
                    {
                        string[] kvpairInDetail = item.Split('=');
                        parameters.Add(kvpairInDetail[0], kvpairInDetail[1]);
                    }
                }
                ga.PushEvent(parameters);
                ScoutUtil.Utils.Common.Logging.Debug("Upload GA Event:" + CommonUtil.DebugGAEvent(parameters));
                ga.SendPushedEvent(1);
            }
            catch (Exception e)
            {
                ScoutUtil.Utils.Common.Logging.Error("Upload to GA exception : " + e.Message);
            }
        }



        /// <summary>
        /// Carries one event's arguments to the send thread, whose start method takes a single
        /// object parameter.
        /// </summary>
        private class CeipData
        {
            public string EventCategory { get; set; }
            public string EventAction { get; set; }
            public string EventLabel { get; set; }
            public string EventValue { get; set; }
            public string CustomKeyValPairSepByAmp { get; set; }
        }
    }
}
