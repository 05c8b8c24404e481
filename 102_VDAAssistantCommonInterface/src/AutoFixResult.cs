using System;

namespace VDAAssistant.CommonInterface
{
    /// <summary>
    /// Serializable so a fix outcome can travel by value across the same boundaries as check
    /// results.
    /// </summary>
    [Serializable]
    public class AutoFixResult
    {
        /// <summary>
        /// Auto fix item state.
        /// </summary>
        public FixStatus Status { get; set; }

        /// <summary>
        /// Auto fix result message.
        /// </summary>
        public string ResultMessage { get; set; }

        /// <summary>
        /// Another output message.
        /// </summary>
        public string CommandForOutput { get; set; }
    }
}
