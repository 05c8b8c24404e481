namespace com.obrotro.wing.types {
	/// <summary>
	/// The state of a user's subscription to one resource, keyed by the resource's InName, as the farm reports it.
	/// </summary>
	public class SubscriptionState {
		public string InName { get; set; }
		public string Status { get; set; }
		public string StatusMessage { get; set; }
	}
}
