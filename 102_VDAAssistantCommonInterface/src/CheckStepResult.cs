using System;

namespace VDAAssistant.CommonInterface
{
    /// <summary>
    /// Marked serializable so step results can be copied across process or app domain boundaries by
    /// value.
    /// </summary>
    [Serializable]
    public class CheckStepResult
	{
		/// <summary>
		/// Item name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Result of item check.
		/// </summary>
		public string Result { get; set; }

		/// <summary>
		/// Output message.
		/// </summary>
		public string Message { get; set; }
	}
}
