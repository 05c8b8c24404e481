/*
 * Declares an internal view model class that holds no state and defines only an empty
 * parameterless constructor.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Model {
    internal class AuthenticationViewModel {
        public AuthenticationViewModel() {
        }
    }
}
