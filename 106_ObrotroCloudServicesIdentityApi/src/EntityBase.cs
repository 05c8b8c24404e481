/*
 * Defines the directory entity model: EntityBase carries the fields shared by users and groups
 * plus an open PropertiesEx bag, EntityGroup and EntityUser fix ObjectType in their constructors,
 * and the result wrappers hold sequences of them. EntityProperties supplies the string keys for
 * entity properties and maps each "+"-prefixed expando name to the list of keys it stands for. The
 * Sample properties build fresh instances on every read, and several copy fields from
 * EntityBase.Sample, so samples that reuse those fields share equal values such as the same Guid.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.Identity.Api
{
    /// <summary>
    /// Entity base contains list of properties that are common to all entities in active directory 
    /// such as a user or a group
    /// 
    /// Custom properties can be retrieved in an Expando object that is supplied in this class
    /// </summary>
    public class EntityBase
    {
        /// <summary>
        /// Set by the EntityGroup and EntityUser constructors; a plain EntityBase has no
        /// constructor, so it keeps the enum's default value until assigned.
        /// </summary>
        public EntityType ObjectType { get; set; } //group or user

        /// <summary>
        /// Kept as a string; not parsed or checked here.
        /// </summary>
        public string SecurityId { get; set; } //SID

        /// <summary>
        /// Guid is a value type, so an entity that never had it set carries Guid.Empty.
        /// </summary>
        public Guid Guid { get; set; } //used to uniquely archive the entity, can be used as a journal/history trail

        //standard un-modifiable properties
        public string Name { get; set; } //CommonName in AD

        /// <summary>
        /// A slash-separated path, as in the samples, not the comma-separated DistinguishedName
        /// form.
        /// </summary>
        public string CanonicalName { get; set; } //Low-Level Unix type path

        public string DomainName { get; set; } //AD domain name

        public string ForestName { get; set; } //AD Forest name

        // this holds additional expanded properties retrieved from active directory - for example see EntityUser or EntityGroup

        public Dictionary<string, object> PropertiesEx { get; set; }

        /// <summary>
        /// Each read builds a new EntityBase; EntityGroup.Sample reads this property three times
        /// and EntityUser.Sample six times, getting a new object on each read.
        /// </summary>
        internal static EntityBase Sample
        {
            get
            {
                // PropertiesEx uses the default string comparer, so its keys are matched
                // case-sensitively; here they match the EntityProperties constants AccountName and
                // DistinguishedName exactly.
                return new EntityBase
                {
                    ObjectType = EntityType.User,
                    SecurityId = @"S-1-5-21-2775241788-1984989486-1945496558-1108",
                    Guid = new Guid("7b6746ea-d688-4c62-b500-1576808c1112"),
                    Name = "Jordan Ellis",
                    CanonicalName = @"example.com/Domain Computers/MyDc1",
                    DomainName = @"example.com",
                    ForestName = @"example.com",
                    PropertiesEx =
                        new Dictionary<string, object>
                        {
                            {"AccountName", "JordanEl"},
                            {"DistinguishedName", @"CN=Jordan Ellis,CN=Users,DC=example,DC=com"}
                        }
                };
            }
        }
    }


    /// <summary>
    /// Group entity: the shared fields plus group category and scope.
    /// </summary>
    public class EntityGroup : EntityBase
    {
        public EntityGroup()
        {
            // Object initializers run after this constructor, so a caller can still overwrite
            // ObjectType; Sample assigns the same value again.
            ObjectType = EntityType.Group;
        }

        /// <summary>
        /// EntityGroup sets no default here, so an unassigned value is the enum default, unlike
        /// ApiCreateDomainGroupRequest, whose constructor picks Security.
        /// </summary>
        public GroupCategory GroupCategory { get; set; }    //Security or Distribution

        /// <summary>
        /// EntityGroup.Sample uses GroupScope.All, the same value EntityRequest.EnsureDefaults
        /// fills in as text.
        /// </summary>
        public GroupScope GroupScope { get; set; }  //Container relationship: Global, DomainLocal, or Universal

        /// <summary>
        /// Guid, DomainName and ForestName come from EntityBase.Sample, so the group sample shares
        /// its Guid with EntityUser.Sample. Its PropertiesEx keys start lower-case, unlike the
        /// EntityProperties constants, and lookups in this dictionary are case-sensitive.
        /// </summary>
        public static EntityGroup Sample
        {
            get
            {
                return new EntityGroup
                {
                    ObjectType = EntityType.Group,
                    SecurityId = @"S-1-5-21-851536754-1507850476-1119437355-515",
                    Guid = EntityBase.Sample.Guid,
                    Name = @"Domain Computers",
                    CanonicalName = @"example.com/Users/Domain Computers",
                    DomainName = EntityBase.Sample.DomainName,
                    ForestName = EntityBase.Sample.ForestName,
                    GroupCategory = GroupCategory.Security,
                    GroupScope = GroupScope.All,
                    PropertiesEx =
                        new Dictionary<string, object>
                        {
                            {"distinguishedName", @"CN=Domain Computers,CN=Users,DC=example,DC=com"},
                            {"accountName", @"Domain Computers"},
                            {"primaryGroupToken", 515}
                        }
                };
            }
        }
    }
    
    /// <summary>
    /// Holds the members of one group; Items is typed as EntityBase so users and groups can be
    /// mixed, and ObjectType tells them apart.
    /// </summary>
    public class EntityGroupMembersResult
    {
        /// <summary>
        /// Null unless assigned.
        /// </summary>
        public IEnumerable<EntityBase> Items { get; set; }

        public static EntityGroupMembersResult Sample
        {
            get
            {
                // The sample lists one user and one group, each built fresh from its own Sample
                // property.
                return new EntityGroupMembersResult
                {
                    Items =
                        new List<EntityBase>
                        {
                            EntityUser.Sample,
                            EntityGroup.Sample
                        }
                };
            }
        }
    }

    /// <summary>
    /// Wrapper for a group listing; Items stays null unless assigned.
    /// </summary>
    public class EntityGroupsResult
    {
        public IEnumerable<EntityGroup> Items { get; set; }

        public static EntityGroupsResult Sample
        {
            get
            {
                // Backed by an array here; callers see only IEnumerable.
                return new EntityGroupsResult
                {
                    Items = new[]
                    {
                        EntityGroup.Sample
                    }
                };
            }
        }
    }

    

    /// <summary>
    /// Central set of string keys for entity properties, plus the expando map. Many key values
    /// equal their constant names, but some differ and must be used as written, for example
    /// IsEnabled holds "IsAccountEnabled" and JobTitle holds "title".
    /// </summary>
    public static class EntityProperties
    {
        /// <summary>
        /// A separate delimiter from ExpandoDelimiter; nothing in this class combines the two.
        /// </summary>
        public const string CustomPropertyDelimiter = "@";

        //The following static properties are used to denote the Expando objects field names
        public const string ExpandoDelimiter = "+";

        /// <summary>
        /// Each expando name begins with ExpandoDelimiter and is a key of ExpandoProperties. That
        /// dictionary compares keys with InvariantCultureIgnoreCase, so "+USERV1" finds the same
        /// list as "+userv1"; the field lists are plain List&lt;string&gt; values, so Contains on
        /// them is case-sensitive.
        /// </summary>
        public const string ExpoUserV1 = "+userv1";
        /// <summary>
        /// Extends the +userv1 fields with CommonName, GroupCategory and the organisation keys, but
        /// its list leaves out UserGroupList, which +userv1 includes.
        /// </summary>
        public const string ExpoUserEx = "+userex";
        /// <summary>
        /// Gathers the phone keys, including FaxNumber, OtherMobilePhone, Pager and IpPhone, none
        /// of which the +userv1 list carries.
        /// </summary>
        public const string ExpoPhones = "+phones";
        /// <summary>
        /// Mixes login and display names with the DistinguishedName and CanonicalName paths.
        /// </summary>
        public const string ExpoNames = "+names";
        /// <summary>
        /// Adds HomeAddress, PostOfficeBox and PostalCode to the StreetAddress, City, State and
        /// Country keys that +userv1 carries.
        /// </summary>
        public const string ExpoLocation = "+location";
        /// <summary>
        /// Lists only GroupScope and GroupCategory.
        /// </summary>
        public const string ExpoGroup = "+group";
        /// <summary>
        /// Holds the identity keys shared by users and groups, including IsGroup, and is the only
        /// expando list with SecurityId and Guid.
        /// </summary>
        public const string ExpoBase = "+base";


        //user and group properties

        //base
        public const string SecurityId = "SecurityId";
        public const string Guid = "Guid";
        /// <summary>
        /// EntityBase has no DistinguishedName property; the value travels in PropertiesEx, as in
        /// EntityBase.Sample.
        /// </summary>
        public const string DistinguishedName = "DistinguishedName";
        public const string Name = "Name"; //CommonName in AD
        public const string CanonicalName = "CanonicalName"; //Low-Level Unix type path

        //cloud
        public const string DomainName = "DomainName";
        public const string ForestName = "ForestName";

        public const string AccountName = "AccountName";

        public const string UserPrincipalName = "UserPrincipalName";
        public const string FirstName = "FirstName";
        public const string LastName = "LastName";
        public const string DisplayName = "DisplayName";

        /// <summary>
        /// Among the expando lists only +userv1 carries this key.
        /// </summary>
        public const string UserGroupList = "UserGroupList";

        public const string GroupScope = "GroupScope";
        public const string GroupCategory = "GroupCategory";

        public const string PrimaryGroupToken = "PrimaryGroupToken";

        /// <summary>
        /// The key string is "IsAccountEnabled", not "IsEnabled"; code that builds or reads
        /// property bags must use the constant, not its name.
        /// </summary>
        public const string IsEnabled = "IsAccountEnabled";
        public const string IsAccountLocked = "IsAccountLocked";

        public const string IsGroup = "IsGroup";
        public const string IsSecurityGroup = "IsSecurityGroup";

        public const string DaysUntilPasswordExpiry = "DaysUntilPasswordExpiry";
        public const string PasswordNeverExpires = "PasswordNeverExpires";

        //Contact
        public const string Email = "Email";

        public const string StreetAddress = "StreetAddress";
        public const string City = "City";
        public const string State = "State";
        public const string Country = "Country";

        public const string WorkPhone = "WorkPhone";
        public const string HomePhone = "HomePhone";
        public const string MobilePhone = "MobilePhone";


        //Allow for future expansion
        public const string BadPasswordCount = "BadPwdCount";
        /// <summary>
        /// Listed only in +userex, separate from Name, which +base and +names carry.
        /// </summary>
        public const string CommonName = "CommonName";
        public const string Company = "Company";
        public const string Department = "Department";
        public const string Description = "Description";
        /// <summary>
        /// Values follow their own casing: "EmployeeID" here, and likewise "PrimaryGroupID" and
        /// "BadPwdCount", differ from their constant names.
        /// </summary>
        public const string EmployeeId = "EmployeeID";
        public const string FaxNumber = "FaxNumber";
        public const string Initials = "Initials";
        public const string IpPhone = "IpPhone";
        public const string Manager = "Manager";
        public const string Members = "Members";
        public const string MemberOf = "MemberOf";
        /// <summary>
        /// HomeAddress holds "HomePostalAddress" and OtherMobilePhone holds "OtherMobile".
        /// </summary>
        public const string HomeAddress = "HomePostalAddress";
        public const string OtherMobilePhone = "OtherMobile";
        public const string Pager = "Pager";
        public const string PhysicalDeliveryOfficeName = "PhysicalDeliveryOfficeName";
        public const string PrimaryGroupId = "PrimaryGroupID";
        public const string PostalCode = "PostalCode";
        public const string PostOfficeBox = "PostOfficeBox";
        /// <summary>
        /// The only property key written in lower case.
        /// </summary>
        public const string JobTitle = "title";
        /// <summary>
        /// Holds "Organization", not "OrganizationName".
        /// </summary>
        public const string OrganizationName = "Organization";
        public const string PreferredLanguage = "PreferredLanguage";
        public const string UserAccountControl = "UserAccountControl";

        /// <summary>
        /// List of expanded objects and contained fields
        /// </summary>
        public static readonly IDictionary<string, List<string>> ExpandoProperties =
            new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase)
            {
                {
                    ExpoBase,
                    new List<string>
                    {
                        SecurityId,
                        IsGroup,
                        DomainName,
                        ForestName,
                        Guid,
                        Name,
                        CanonicalName
                    }
                },
                {
                    ExpoUserV1,
                    new List<string>
                    {
                        AccountName,
                        UserPrincipalName,
                        FirstName,
                        LastName,
                        DisplayName,
                        GroupScope,
                        IsEnabled,
                        IsAccountLocked,
                        IsSecurityGroup,
                        UserGroupList,
                        DaysUntilPasswordExpiry,
                        PasswordNeverExpires,
                        DistinguishedName,
                        Email,
                        StreetAddress,
                        City,
                        State,
                        Country,
                        WorkPhone,
                        HomePhone,
                        MobilePhone
                    }
                },
                {
                    ExpoUserEx,
                    new List<string>
                    {
                        //others
                        AccountName,
                        UserPrincipalName,
                        CommonName,
                        FirstName,
                        LastName,
                        DisplayName,
                        GroupScope,
                        GroupCategory,
                        IsEnabled,
                        IsAccountLocked,
                        IsSecurityGroup,
                        DaysUntilPasswordExpiry,
                        PasswordNeverExpires,
                        DistinguishedName,
                        //contact
                        Email,
                        StreetAddress,
                        City,
                        State,
                        Country,
                        WorkPhone,
                        HomePhone,
                        MobilePhone,
                        //org
                        BadPasswordCount,
                        Company,
                        Department,
                        Description,
                        EmployeeId,
                        FaxNumber,
                        Initials,
                        IpPhone,
                        Manager,
                        MemberOf,
                        HomeAddress,
                        OtherMobilePhone,
                        Pager,
                        PhysicalDeliveryOfficeName,
                        PrimaryGroupId,
                        PostalCode,
                        PostOfficeBox,
                        JobTitle,
                        OrganizationName,
                        PreferredLanguage,
                        UserAccountControl
                    }
                },
                {
                    ExpoPhones,
                    new List<string>
                    {
                        WorkPhone,
                        FaxNumber,
                        HomePhone,
                        MobilePhone,
                        OtherMobilePhone,
                        Pager,
                        IpPhone
                    }
                },
                {
                    ExpoNames,
                    new List<string>{
                        AccountName,
                        UserPrincipalName,
                        FirstName,
                        LastName,
                        DisplayName,
                        Name,
                        DistinguishedName,
                        CanonicalName
                    }
                },
                {
                    ExpoLocation,
                    new List<string>{
                        HomeAddress,
                        StreetAddress,
                        PostOfficeBox,
                        City,
                        State,
                        PostalCode,
                        Country
                    }
                },
                {
                    ExpoGroup,
                    new List<string>
                    {
                        GroupScope,
                        GroupCategory,
                    }
                }
            };
    }
}
