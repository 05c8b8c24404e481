using Obrotro.StoreFrontConfiguration.Model;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    /// <summary>
    /// Identifies the client (Receiver) settings for the application shortcuts services.
    /// <example>
    ///     <uinterface>
    ///         <applicationshortcuts>
    ///             <enabled>Off</enabled>
    ///         </applicationshortcuts>
    ///     </uinterface>
    /// </example>
    /// </summary>
    public class AppShortcutsClient : FormattedConfigObject
    {
        /// <summary>
        /// Whether application shortcuts are enabled on the client, matching the enabled element in
        /// the example above.
        /// </summary>
        public bool Enabled { get; set; }
        public bool AllowSessionReconnect { get; set; }

        public AppShortcutsClient()
        {
        }

        /// <summary>
        /// Copies both flags into a new instance.
        /// </summary>
        public AppShortcutsClient Clone()
        {
            return new AppShortcutsClient
                       {
                           Enabled = Enabled,
                           AllowSessionReconnect = AllowSessionReconnect
                       };
        }
    }
}
