/*
 * Defines the user entity and the wrapper for a list of users. EntityUser fixes ObjectType to User
 * in its constructor; its Sample copies the shared fields from EntityBase.Sample and swaps in a
 * small PropertiesEx holding name keys.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.Identity.Api
{

    public class EntityUser : EntityBase
    {
        public EntityUser()
        {
            // Runs before any object initializer, so the Sample's own ObjectType assignment
            // repeats the same value.
            ObjectType = EntityType.User;
        }

        /// <summary>
        /// Reads EntityBase.Sample six times, each read building a new base object; the copied Guid
        /// is the one EntityGroup.Sample also uses.
        /// </summary>
        public static EntityUser Sample
        {
            get
            {
                return new EntityUser
                {
                    ObjectType = EntityType.User,
                    SecurityId = EntityBase.Sample.SecurityId,
                    Guid = EntityBase.Sample.Guid,
                    Name = EntityBase.Sample.Name,
                    CanonicalName = EntityBase.Sample.CanonicalName,
                    DomainName = EntityBase.Sample.DomainName,
                    ForestName = EntityBase.Sample.ForestName,
                    PropertiesEx =
                        new Dictionary<string, object>
                        {
                            {"FirstName", "Jordan"},
                            {"LastName", "Ellis"}
                        }
                };
            }
        }
    }

    public class EntityUsersResult
    {
        /// <summary>
        /// Null unless assigned; Sample supplies a one-element array.
        /// </summary>
        public IEnumerable<EntityUser> Items { get; set; }

        public static EntityUsersResult Sample
        {
            get
            {
                return new EntityUsersResult
                {
                    Items = new[]
                    {
                        EntityUser.Sample
                    }
                };
            }
        }
    }
}
