/*
 * Updater choices; None, the zero value, matches AccountDto's constructor default.
 */
namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
	public enum UpdaterTypeDto
	{
		None,

    MerchandisingServer,

    Obrotro,
	}
}
