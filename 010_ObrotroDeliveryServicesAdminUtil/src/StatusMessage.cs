using System.Windows.Input;

namespace Obrotro.DeliveryServices.Admin.Utils
{
    /// <summary>
    /// StatusMessage - holds the message value type along with text and optional command
    /// </summary>
    public class StatusMessage
    {
        /// <summary>
        /// Property to specify the object id 
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Property to specify the message text
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Property to specify the message type
        /// </summary>
        public StatusType StatusType { get; set; }

        /// <summary>
        /// Property to specify the action that has to be done to fix any problem that has arisen
        /// or to provide any information about an existing status.
        /// </summary>
        public ICommand Command { get; set; }

        public bool IsOk
        {
            get { return StatusType == StatusType.Ok; }
        }

        public bool IsInformation
        {
            get { return StatusType == StatusType.Information; }
        }

        public bool IsWarning
        {
            get { return StatusType == StatusType.Warning; }
        }

        public bool IsError
        {
            get { return StatusType == StatusType.Error; }
        }

        /// <summary>
        /// Comparison for List.Sort that puts larger StatusType values first: it returns a negative
        /// number when x's type is higher. A null message throws NullReferenceException.
        /// </summary>
        public static int CompareByType(StatusMessage x, StatusMessage y)
        {
            return y.StatusType - x.StatusType;
        }
    }
}
