/*
 * Provides the shared machinery for every kind of masking target. Each replacer keeps one map from
 * a target text to a unique integer flow and a second map to its replacement string, both filled
 * by AddTarget. Replace and Contains then look for those targets in any text, ignoring case.
 * Subclasses set the masks, the first flow and an optional format regex, and may override how a
 * flow becomes a replacement.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using ScoutUtil.Utils.Common;

namespace ScoutUtil.Utils.DataMasking.Replacers
{   
    public abstract class ReplacerBase
    {
        public Dictionary<string, int> TargetDict => targetDict;
        public Dictionary<string, string> ReplacementDict => replacementDict;
        /// <summary>
        /// Falls back to defaultMask when isValidMask rejects the configured mask, meaning it is
        /// null or empty.
        /// </summary>
        public string Mask
        {
            get
            {
                if (!isValidMask(configedMask))
                {
                    return defaultMask;
                }

                return configedMask;
            }
        }
        
        protected Dictionary<string, int> targetDict = new Dictionary<string, int>();
        protected Dictionary<string, string> replacementDict = new Dictionary<string, string>();
        protected DataContext context;

        protected string configedMask;
        protected string defaultMask;
        protected int startFlow = 1;
        protected string formatPattern = string.Empty;
        protected RegexOptions regexOptions = RegexOptions.Multiline | RegexOptions.IgnoreCase;

        public abstract ReplacerTypes ReplacerType { get; }

        protected ReplacerBase(DataContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Records the target only if no other target already uses this flow, and returns true when
        /// it was added. The replacement is computed once here and stored.
        /// </summary>
        public bool AddTarget(string text, int flow)
        {
            var ret = false;
            if (!targetDict.ContainsValue(flow))
            {
                targetDict.Add(text, flow);
                replacementDict.Add(text, GetReplacement(flow));
            }
            else
            {
                ret = true;
            }
            return !ret;
        }

        /// <summary>
        /// Quotes are trimmed and the text is lowercased, so keys match the lowercase comparisons
        /// in Replace and Contains. Nothing is added unless checkFormat is true, the text passes
        /// checkTargetFormat and it is not already a key.
        /// </summary>
        public  bool AddTarget(string text, bool checkFormat)
        {
            text = text.Trim('\"').ToLower();
            if (!string.IsNullOrEmpty(text) && checkFormat && checkTargetFormat(text) && !targetDict.ContainsKey(text))
            {
                Logging.Debug($"Add context: {text}");
                // Flows are tried from startFlow upward. Since Count flows are in use among Count
                // + 2 candidates, one is always free: with startFlow 1 and flows 1 and 2 taken,
                // flow 3 is used.
                for (int i = startFlow; i <= targetDict.Count + startFlow + 1; i++)
                {
                    if (AddTarget(text, i))
                    {
                        break;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The mask followed by the flow padded to four digits, so mask user with flow 7 gives
        /// user0007.
        /// </summary>
        public virtual string GetReplacement(int flow)
        {
            return $"{Mask}{ flow.ToString("D4")}";
        }

        /// <summary>
        /// Pure integers are never targets; otherwise the regex decides when one is set, and
        /// without one any text passes.
        /// </summary>
        protected virtual bool checkTargetFormat(string text)
        {
            if (int.TryParse(text, out int flow)) { return false; }
            return formatPattern != string.Empty ? System.Text.RegularExpressions.Regex.Match(text, formatPattern, regexOptions).Success : true;
        }

        public virtual string Replace(string text)
        {
            try
            {
                // Longer targets go first, so a target that sits inside a longer one, such as
                // server01 inside server01.corp, does not break up the longer match.
                var sortedReplacementDict = from item in replacementDict orderby item.Key.Length descending select item;
                foreach (var item in sortedReplacementDict)
                {
                    if (text.ToLower().Contains(item.Key))
                    {
                        string newValue = item.Value;
                        text = ReplaceIgnorecase(text, item.Key, newValue, StringComparison.OrdinalIgnoreCase);
                    }
                }
            }
            catch (Exception exception)
            {
                // On an exception the text is returned with the replacements made so far.
                Logging.Error($"Replace failed with exception: {exception.Message}");
            }

            return text;
        }

        /// <summary>
        /// Copies the source, swapping every non-overlapping match from left to right: source Ab-ab
        /// with old ab and new X yields X-X. An empty oldValue returns early, since IndexOf would
        /// match it at the same position forever.
        /// </summary>
        public string ReplaceIgnorecase(string source, string oldValue, string newValue, StringComparison comparisonType)
        {
            if (source.Length == 0 || oldValue.Length == 0)
            {
                return source;
            }

            StringBuilder result = new StringBuilder();
            int startIndex = 0;
            int matchedIndex;
            while ((matchedIndex = source.IndexOf(oldValue, startIndex, comparisonType)) > -1)
            {
                result.Append(source, startIndex, matchedIndex - startIndex);
                result.Append(newValue);
                startIndex = matchedIndex + oldValue.Length;
            }
            result.Append(source, startIndex, source.Length - startIndex);

            return result.ToString();
        }

        /// <summary>
        /// True when any target key occurs anywhere in the lowercased text.
        /// </summary>
        public virtual bool Contains(string text)
        {
            foreach (var item in targetDict)
            {
                if (text.ToLower().Contains(item.Key))
                {
                    return true;
                }
            }
            return false;
        }

        protected virtual bool isValidMask(string configedMask)
        {
            return !string.IsNullOrEmpty(configedMask);
        }

       
    }
    /// <summary>
    /// Holds one mapping entry: the replacer type, the target text, its flow and its replacement.
    /// </summary>
    public class ReplacerMappingItem
    {
        public ReplacerTypes ReplacerType { get; set; }
        public string Target { get; set; }
        public int Flow { get; set; }
        public string Replacement { get; set; }        
    }
}
