/*
 * Contract the shown collectors export through MEF; Collect writes output through an
 * IPackageWriter.
 */
namespace Telemetry
{
    public interface ICollector
    {
        string ZipEntryName { get; }

        bool HaveDataAvailable(PackageContext context);

        string CollectorID { get; }

        void Collect(IPackageWriter packageWriter, PackageContext context);
    }
}
