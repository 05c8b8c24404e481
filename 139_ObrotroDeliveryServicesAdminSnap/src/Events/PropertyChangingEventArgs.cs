/*
 * Cancelable payload for a pending property change. It carries an id, the proposed value and an
 * optional context, inherits Cancel from CancelEventArgs, and gathers reasons from subscribers.
 * Each write to CancelMessage appends a reason instead of replacing the last one, and reading
 * joins them all, so several handlers can each add their own explanation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class PropertyChangingEventArgs : CancelEventArgs
    {
        #region Fields

        #region Private Fields

        /// <summary>
        /// Kept in insertion order with no duplicates. Only the CancelMessage setter adds to it.
        /// </summary>
        private readonly List<string> cancelMessages = new List<string>();

        #endregion Private Fields

        #endregion Fields

        #region Constructors

        public PropertyChangingEventArgs(string id, object newValue)
            : this(id, newValue, null)
        {
        }

        public PropertyChangingEventArgs(string id, object newValue, object context)
        {            
            Id = id;
            NewValue = newValue;
            Context = context;
        }

        #endregion Constructors

        #region Properties

        #region Public Properties

        public string Id
        {
            get;
            private set;
        }

        public object NewValue
        {
            get;
            private set;
        }

        public object Context
        {
            get;
            private set;
        }

        /// <summary>
        /// Setting a message does not set the inherited Cancel flag, so a handler that vetoes must
        /// set both.
        /// </summary>
        public string CancelMessage
        {
            get 
            {
                if (cancelMessages.Count == 0)
                {
                    return string.Empty;
                }

                if (cancelMessages.Count == 1)
                {
                    return cancelMessages[0];
                }

                // With messages "A" and "B" this yields "A", two newlines, then "B", leaving a
                // blank line between reasons.
                return cancelMessages.Aggregate((current, next) => current + Environment.NewLine + Environment.NewLine + next);
            }
            set
            {
                // The value must not be null, because Trim runs before any check.
                var trimmedMessage = value.Trim();

                // Only allow unique and non-empty messages
                if (!string.IsNullOrEmpty(trimmedMessage) && !cancelMessages.Contains(trimmedMessage))
                {
                    // Comparison happens after trimming and is case-sensitive, so " A " followed
                    // by "A" is stored once, but "a" is added as a separate message.
                    cancelMessages.Add(trimmedMessage);
                }
            }
        }

        #endregion Public Properties

        #endregion Properties
    }
}
