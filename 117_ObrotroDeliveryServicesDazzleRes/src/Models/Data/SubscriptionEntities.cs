using System.Data.Objects;

namespace Obrotro.DeliveryServices.DazzleResources.SubscriptionAdo.Models.Data
{
    /// <summary>
    /// Object context of the subscriptions database; its model is Subscription.csdl/.ssdl/.msl beside this file.
    /// </summary>
    public class SubscriptionEntities : ObjectContext
    {
        private const string ContainerName = "SubscriptionEntities";

        private ObjectSet<Subscription> subscription;
        private ObjectSet<User> user;
        private ObjectSet<SchemaDetail> schemaDetail;

        public SubscriptionEntities(string connectionString)
            : base(connectionString, ContainerName)
        {
        }

        public ObjectSet<Subscription> Subscription
        {
            get { return this.subscription ?? (this.subscription = CreateObjectSet<Subscription>("Subscription")); }
        }

        public ObjectSet<User> User
        {
            get { return this.user ?? (this.user = CreateObjectSet<User>("User")); }
        }

        public ObjectSet<SchemaDetail> SchemaDetail
        {
            get { return this.schemaDetail ?? (this.schemaDetail = CreateObjectSet<SchemaDetail>("SchemaDetail")); }
        }

        public void AddToSubscription(Subscription entity)
        {
            AddObject("Subscription", entity);
        }

        public void AddToUser(User entity)
        {
            AddObject("User", entity);
        }

        public void AddToSchemaDetail(SchemaDetail entity)
        {
            AddObject("SchemaDetail", entity);
        }
    }

    /// <summary>
    /// A user's subscription to one resource; Metadata holds the serialized SubscriptionProperties.
    /// </summary>
    public class Subscription
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public string SubscriptionRef { get; set; }
        public string ResourceId { get; set; }
        public int Status { get; set; }
        public string Metadata { get; set; }
        public User User { get; set; }
    }

    public class User
    {
        public int Id { get; set; }
        public string Username { get; set; }
    }

    /// <summary>
    /// The database schema's version; one row at most.
    /// </summary>
    public class SchemaDetail
    {
        public int MajorVersion { get; set; }
        public int MinorVersion { get; set; }
        public string Details { get; set; }

        public static SchemaDetail CreateSchemaDetail(int majorVersion, int minorVersion)
        {
            return new SchemaDetail { MajorVersion = majorVersion, MinorVersion = minorVersion };
        }
    }
}
