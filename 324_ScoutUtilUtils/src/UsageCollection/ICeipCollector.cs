/*
 * Contract for sending usage events with a category, an action, optional label and value, and
 * extra ampersand-separated pairs, plus Close.
 */
namespace ScoutUtil.Utils.UsageCollection
{
    /// <summary>
    /// The interface for sending CEIP
    /// </summary>
    public interface ICeipCollector
    {
        bool TrackCeipEvent(string eventCategory, string eventAction, string eventLabel = null, string eventValue = null, string customKeyValPairSepByAmp = null);
        bool Close();
    }

    public enum PropertyType
    {
        METRIC,
        PROPERTY
    }
}
