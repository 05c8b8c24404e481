/*
 * Builds context-menu entries with a required id and header and an optional command. A separator
 * is an ordinary entry whose id and header are both a fixed marker string.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.ContextMenu
{
    public class MenuItem : IMenuItem
    {
        #region Private Fields   

        /// <summary>
        /// Marker placed in both Id and Header of every separator made by GetSeparator.
        /// </summary>
        private const string SeparatorId = "PART_MenuSeparator";        

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Empty strings are rejected like null, and both throw ArgumentNullException. The command
        /// may be null, as it is for separators.
        /// </summary>
        public MenuItem(string id, string header, RelayCommand command = null)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException("id");
            }

            if (string.IsNullOrEmpty(header))
            {
                throw new ArgumentNullException("header");
            }
            
            Id = id;
            Header = header;
            Command = command;
        }

        #endregion

        #region Public Properties
        
        public string Id
        {
            get;
            private set;
        }

        public string Header
        {
            get;
            private set;
        }

        /// <summary>
        /// Unlike Id and Header, Command can be set publicly after construction.
        /// </summary>
        public RelayCommand Command
        {
            get;
            set;
        }

        #endregion Public Properties

        /// <summary>
        /// Each call returns a new instance that has no command.
        /// </summary>
        public static MenuItem GetSeparator()
        {
            return new MenuItem(SeparatorId, SeparatorId);
        }
    }
}
