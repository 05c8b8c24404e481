/*
 * Carries the outcome of issuing a second-factor challenge: its status, a message ID, messages for
 * the end user and assistive text for the challenge.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.TwoFactor
{
    public class ChallengeResult
    {
        public IssueChallengeStatus ChallengeStatus { get; set; }

        public string MessageId { get; set; }

        public IEnumerable<FormsMessage> EndUserMessages { get; set; }

        public string ChallengeAssistiveText { get; set; }
    }
}
