/*
 * Acts as a CEIP collector that sends nothing: each call only writes its arguments to the debug
 * log and returns true, so it can be used wherever telemetry should stay off.
 */
using ScoutUtil.Utils.Common;

namespace ScoutUtil.Utils.UsageCollection
{
    public class NullCeipProvider : ICeipCollector
    {
        public NullCeipProvider(string trackId, string appName, string appVersion, string machineUUID)
        {
            // Only logs the identifiers; nothing is kept for later calls.
            ScoutUtil.Utils.Common.Logging.Debug(string.Format("id={0},an={1},av={2},cid={3}", trackId, appName, appVersion, machineUUID));
        }
        public bool TrackCeipEvent(string eventCategory, string eventAction, string eventLabel = null, string eventValue = null, string customKeyValPairSepByAmp = null)
        {
            ScoutUtil.Utils.Common.Logging.Debug(string.Format("ec={0},ea={1},el={2},ev={3},cd=[{4}]", eventCategory, eventAction, eventLabel, eventValue, customKeyValPairSepByAmp));
            return true;
        }
        public bool Close()
        {
            ScoutUtil.Utils.Common.Logging.Debug("Close it :)");
            return true;
        }
    }
}
