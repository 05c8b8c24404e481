/*
 * Holds one roaming account's settings and makes independent copies of it. The constructor creates
 * the service-record list and the metadata, so neither is null on a new account. Clone relies on
 * that when it copies both through their own Clone methods. The id, the strings and the enum
 * values are assigned as they stand.
 */
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Roaming
{
    public class Account : IConfigObject
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Published { get; set; }
        public UpdaterType UpdaterType { get; set; }
        public RemoteAccessType RemoteAccessType { get; set; }
        public AnnotatedServiceRecords AnnotatedServiceRecords { get; set; }
        public Metadata Metadata { get; set; }

        public Account(string id)
        {
            Id = id;
            Published = true;
            UpdaterType = UpdaterType.None;
            RemoteAccessType = RemoteAccessType.StoresOnly;
            AnnotatedServiceRecords = new AnnotatedServiceRecords();
            Metadata = new Metadata();
        }

        /// <summary>
        /// Clone throws if AnnotatedServiceRecords or Metadata has been set to null after
        /// construction, because it calls Clone on both without a check.
        /// </summary>
        public Account Clone()
        {
            var c = new Account(Id)
            {
                Description = Description,
                Name = Name,
                RemoteAccessType = RemoteAccessType,
                Published = Published,
                UpdaterType = UpdaterType,
                AnnotatedServiceRecords = AnnotatedServiceRecords.Clone(),
                Metadata = Metadata.Clone()
            };

            return c;
        }

        public override string ToString()
        {
            // A null Name or Description prints as empty text.
            return string.Format("{0}: {1}, {2}", Name, Description, RemoteAccessType);
        }
    }
}
