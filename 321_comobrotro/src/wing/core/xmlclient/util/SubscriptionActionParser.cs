/*
 * Parses the strings "subscribe" and "unsubscribe" into SubscriptionAction values, using the
 * EnumParser mapping that the constructor registers.
 */
using System.Collections.Generic;

using com.obrotro.wing.types;

namespace com.obrotro.wing.core.xmlclient.util
{

	public class SubscriptionActionParser : EnumParser<SubscriptionAction>
	{

		private const string SubscribeActionString = "subscribe";
		private const string UnsubscribeActionString = "unsubscribe";

		public SubscriptionActionParser()
		{
			var valueMapping = new Dictionary<string, SubscriptionAction>
										{
											{SubscribeActionString, SubscriptionAction.Subscribe},
											{UnsubscribeActionString, SubscriptionAction.Unsubscribe}
										};


			Initialize(valueMapping);
		}

		public SubscriptionAction? Parse(string value)
		{
			SubscriptionAction result;
			// Turns a failed TryParse into null rather than throwing, so unknown input gives no
			// value.
			return TryParse(value, out result) ? (SubscriptionAction?)result : null;
		}
	}
}
