/*
 * Contract for objects checked against a root config-based feature through Validate.
 */
namespace Obrotro.StoreFrontConfiguration.Interfaces
{
    public interface IValidatedConfigObject
    {
        void Validate(IConfigBasedFeature rootFeature);
    }
}
