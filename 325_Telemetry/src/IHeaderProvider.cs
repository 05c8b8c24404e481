/*
 * Provider that reports role presence and fills a Header from the package context.
 */
namespace Telemetry
{
    public interface IHeaderProvider
    {
        bool GetIsRolePresent();
        void PopulateHeader(Telemetry.HeaderGeneration.Header header, PackageContext context);
    }
}
