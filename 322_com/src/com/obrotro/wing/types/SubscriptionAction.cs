/*
 * Two subscription actions; Unsubscribe has value 0, Subscribe value 1.
 */
namespace com.obrotro.wing.types {
	public enum SubscriptionAction {
		Unsubscribe,
		Subscribe
	}
}
