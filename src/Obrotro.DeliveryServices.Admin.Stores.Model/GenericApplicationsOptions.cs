// The admin store model's online application options: each online meeting product's enabled flag and
// delivery option (the store's ObrotroOnlinePromptMode).
namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    public enum GoToMeetingOption
    {
        Auto,
        FreeTrial
    }

    public class GenericApplicationOptions
    {
        public bool Enabled { get; set; }
        public GoToMeetingOption DeliveryOption { get; set; }
    }

    public class GenericApplicationsOptions
    {
        public GenericApplicationsOptions()
        {
            GoToMeeting = new GenericApplicationOptions();
            GoToWebinar = new GenericApplicationOptions();
            GoToTraining = new GenericApplicationOptions();
        }

        public GenericApplicationOptions GoToMeeting { get; set; }
        public GenericApplicationOptions GoToWebinar { get; set; }
        public GenericApplicationOptions GoToTraining { get; set; }
    }
}
