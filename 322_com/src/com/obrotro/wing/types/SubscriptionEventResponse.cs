namespace com.obrotro.wing.types {
	/// <summary>
	/// The farm's answer to a subscription action: the new state, the subscription's id and any workflow question.
	/// </summary>
	public class SubscriptionEventResponse : SubscriptionState {
		public string SubscriptionId { get; set; }
		public string WorkflowQuestion { get; set; }
		public string WorkflowQuestionUrl { get; set; }
	}
}
