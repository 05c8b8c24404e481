// The Web feature interfaces namespace that PasswordManagerInstaller names in a using directive; 046 (built) holds
// no types in it and 087 uses none, so it is only declared here.
namespace Obrotro.DeliveryServices.Framework.Web.Feature.Interfaces
{
}
