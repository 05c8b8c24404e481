/*
 * Pairs a STA URL with whether it matched. ReplaceStaUrls yields Exists false for each unmatched
 * key and true for each replaced entry.
 */
namespace Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration
{
    public class StaReplacementResult
    {
        public string Url { get; set; }
        public bool Exists { get; set; }
        
        public StaReplacementResult(string url, bool exists)
        {
            Url = url;
            Exists = exists;
        }
    }
}
