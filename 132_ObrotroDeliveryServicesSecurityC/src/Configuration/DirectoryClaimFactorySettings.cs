using System.Collections.Generic;
using System.DirectoryServices;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Server.Serializers;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Configuration
{
	/// <summary>
	/// Class designed to carry the data from the configuration file and be processed to settings by factory. 
	/// </summary>
	public class DirectoryClaimFactorySettings
	{
		#region Unprocessed Configuration File Data

        /// <summary>
        /// Gets or sets the name of the user category attribute.
        /// </summary>
        /// <value>The name of the user category attribute.</value>
        public string UserCategoryName { get; set; }

        /// <summary>
        /// Gets or sets the name of the user class attribute.
        /// </summary>
        /// <value>The name of the user class attribute.</value>
        public string UserClassName { get; set; }

        /// <summary>
        /// Gets or sets the LDAP root.
        /// </summary>
        /// <value>The LDAP root.</value>
		public string LdapRoot { get; set; }

        /// <summary>
        /// Gets or sets the referral chasing.
        /// </summary>
        /// <value>The referral chasing.</value>
		public ReferralChasingOption ReferralChasing { get; set; }

        /// <summary>
        /// Gets or sets the search scope.
        /// </summary>
        /// <value>The search scope.</value>
		public SearchScope SearchScope { get; set; }

        /// <summary>
        /// Gets or sets the serializers.
        /// </summary>
        /// <value>The serializers.</value>
        public IDictionary<string, ISerializer> Serializers { get; set; }

		#endregion
	}
}
