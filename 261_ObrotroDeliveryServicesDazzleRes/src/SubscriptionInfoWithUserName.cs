/*
 * Extends SubscriptionInfo with a user name and an optional update time, and converts it to and
 * from one tab-separated line. Serialize writes user name, resource id, subscription id and
 * status, then one key and value pair per property value. Deserialize reads that layout back and
 * groups repeated keys into one property. UpdatedDate is not written to the line, so it is lost on
 * a round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    public class SubscriptionInfoWithUserName : SubscriptionInfo
    {
        public string UserName { get; set; }

        //Tab character as delimiter for subscription info
        public const string Separator = "\t";

        public SubscriptionInfoWithUserName()
        {
        }

        public DateTime? UpdatedDate { get; set; }

        /// <summary>
        /// Shares the source's Properties object instead of cloning it, so property changes through
        /// either object show in both; a null subscription throws NullReferenceException.
        /// </summary>
        public SubscriptionInfoWithUserName(SubscriptionInfo subscription, string userName)
            : this()
        {
            SubscriptionId = subscription.SubscriptionId;
            ResourceId = subscription.ResourceId;
            Status = subscription.Status;
            Properties = subscription.Properties;
            UserName = userName;
        }

        public SubscriptionInfoWithUserName(SubscriptionInfo subscription, string userName, DateTime? updatedDate)
            : this(subscription, userName)
        {
            UpdatedDate = updatedDate;
        }

        public static SubscriptionInfoWithUserName Deserialize(string subscriptionInfoLine,
            Action<string> invalidSubscriptionStatusAction, Action<string, string> propertyHasNoValueAction)
        {
            // Null or empty input returns null without calling either callback.
            if (string.IsNullOrEmpty(subscriptionInfoLine))
            {
                return null;
            }

            // RemoveEmptyEntries drops empty fields, so consecutive tabs count as one separator
            // and any field after an empty one moves into an earlier position.
            var subInfoStringArray =
                subscriptionInfoLine.Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries);
            // With fewer than four fields there is no status; the callback gets the third field as
            // the id when it exists, else an empty string. For example, "alice\tres1\tsub1" calls
            // it with "sub1" and returns null.
            if (subInfoStringArray.Length < 4)
            {
                string subscriptionId = subInfoStringArray.Length >= 3
                    ? subInfoStringArray[2]
                    : string.Empty;
                invalidSubscriptionStatusAction(subscriptionId);
                return null;
            }
            var subInfo = new SubscriptionInfoWithUserName
            {
                UserName = subInfoStringArray[0],
                ResourceId = subInfoStringArray[1],
                SubscriptionId = subInfoStringArray[2],
                Status = subInfoStringArray[3],
                Properties = new SubscriptionProperties()
            };
            // Fields from index 4 pair up as name and value. With an odd field count the last name
            // has no value: seven fields give the pair (4,5), then name 6 gets "" after
            // propertyHasNoValueAction is called.
            for (var i = 4; i < subInfoStringArray.Length; i += 2)
            {
                var name = subInfoStringArray[i];
                string value;
                if (i == subInfoStringArray.Length - 1)
                {
                    value = "";
                    propertyHasNoValueAction(subInfo.SubscriptionId, name);
                }
                else
                {
                    value = subInfoStringArray[i + 1];
                }
                // A repeated name appends to the existing value list instead of calling
                // AddProperty, which would replace it; this rebuilds the one-pair-per-value layout
                // Serialize writes.
                if (subInfo.Properties.HasProperty(name))
                {
                    subInfo.Properties.GetProperty(name).Values.Add(value);
                }
                else
                {
                    // The key cannot be empty because the split removed empty fields, and a ""
                    // value passes the Values setter, which only rejects nulls.
                    var newProp = new SubscriptionProperty { Key = name, Values = new List<string> { value } };
                    subInfo.Properties.AddProperty(newProp);
                }
            }

            return subInfo;
        }

        public string Serialize()
        {
            var strBuilder = new StringBuilder();
            strBuilder.Append(UserName);
            strBuilder.Append(Separator);
            strBuilder.Append(ResourceId);
            strBuilder.Append(Separator);
            strBuilder.Append(SubscriptionId);
            strBuilder.Append(Separator);
            strBuilder.Append(Status);
            // The separator after status is always written, so a line with no properties ends in a
            // tab, which the split in Deserialize discards.
            strBuilder.Append(Separator);
            if (Properties != null && Properties.Properties != null)
            {
                var subscriptionProperties = new List<string>();
                // Each value becomes its own pair: a property k with values a and b writes k, a,
                // k, b separated by tabs.
                foreach (var subProp in Properties.Properties)
                {
                    foreach (var subPropValue in subProp.Values)
                    {
                        subscriptionProperties.Add(subProp.Key + Separator + subPropValue);
                    }
                }
                string subPropStr = string.Join(Separator, subscriptionProperties.ToArray());
                strBuilder.Append(subPropStr);
            }
            return strBuilder.ToString();
        }
    }
}
