using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
    /// <summary>
	/// DTO is get/set and not prop changed because it represents the code behind 
	/// data for the UI.  we do not need or want notifications on them
	/// </summary>
	public partial class AccountDto
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public bool Published { get; set; }
		/// <summary>
		/// Holds one entry for each annotated service record of the account, in source order, each
		/// with its own metadata.
		/// </summary>
		public List<AnnotatedServiceDto> AnnotatedServices { get; set; }
		public ServiceMetaDataDto MetaData { get; set; }
	}
}
