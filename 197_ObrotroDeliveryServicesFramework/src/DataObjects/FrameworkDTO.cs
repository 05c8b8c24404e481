/*
 * Maps the framework file's XML to and from objects with XmlSerializer, and checks the feature
 * graph after each read. FrameworkDTO is the root type. Read parses a stream with one cached
 * serializer, then hands the properties, feature classes and feature instances to
 * FrameworkDTOHelper.ValidateFeatures; Write serializes the same object back as indented XML in
 * the shared Encoding. The nested SiteDTO, FrameworkPropertyDTO, FeaturesDTO, FeatureInstanceDTO
 * and FeatureInstanceDataDTO types fix element names through constants, and some of their setters
 * reject empty names or Guids while XML is being bound. FrameworkDTOHelper also builds these DTO
 * lists from runtime dictionaries, sites, classes and instances, so a caller can fill a
 * FrameworkDTO before Write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.Framework.FileBased.Exceptions;
using Obrotro.DeliveryServices.Framework.FileBased.Helpers;
using Obrotro.DeliveryServices.Framework.FileBased.Properties;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Tenant;

namespace Obrotro.DeliveryServices.Framework.FileBased.DataObjects
{
    /// <summary>
    /// The root element name and namespace are shared with FrameworkMultiTenantDTO, so both types
    /// read and write documents with the same outer framework element.
    /// </summary>
    [XmlRoot(FrameworkDTO.RootElement, Namespace = FrameworkDTO.Namespace)]
    public class FrameworkDTO
    {
        /// <summary>
        /// Write hands this encoding to XmlTextWriter, and the multi-tenant Write uses it too. It
        /// is a public mutable static, so reassigning it changes every later write in the process.
        /// </summary>
        public static Encoding Encoding = Encoding.UTF8;

        /// <summary>
        /// framework file namespace name
        /// </summary>
        public const string Namespace = "http://obrotro.com/delivery-services/2-0/framework/";

        /// <summary>
        /// framework file root element
        /// </summary>
        public const string RootElement = "framework";

        /// <summary>
        /// framework file properties element
        /// </summary>
        public const string FrameworkPropertiesElement = "properties";

        /// <summary>
        /// framework file property element
        /// </summary>
        public const string FrameworkPropertyElement = "property";

        /// <summary>
        /// framework file replicated folders element
        /// </summary>
        public const string ReplicatedFoldersElement = "replicatedFolders";

        /// <summary>
        /// framework file replicated folder element
        /// </summary>
        public const string ReplicatedFolderElement = "replicatedFolder";

        /// <summary>
        /// framework file iis sites element
        /// </summary>
        public const string SitesElement = "iisSites";

        /// <summary>
        /// framework file iis site element
        /// </summary>
        public const string SiteElement = "iisSite";

        /// <summary>
        /// framework file features element
        /// </summary>
        public const string FeaturesElement = "features";

        /// <summary>
        /// Built once and reused by Read and Write. The namespace argument becomes the default
        /// namespace for elements that do not name their own.
        /// </summary>
        private static readonly XmlSerializer FrameworkSerializer = new XmlSerializer(typeof(FrameworkDTO), Namespace);

        /// <summary>
        /// Written as a properties element with one property child per entry. A null list leaves
        /// the element out, because IsNullable is not set on this array.
        /// </summary>
        [XmlArrayItem(ElementName = FrameworkPropertyElement)]
        [XmlArray(ElementName = FrameworkPropertiesElement)]
        public List<FrameworkPropertyDTO> FrameworkProperties { get; set; }

        /// <summary>
        /// Replicated folders
        /// </summary>
        [XmlArrayItem(ElementName = ReplicatedFolderElement)]
        [XmlArray(ElementName = ReplicatedFoldersElement)]
        public List<string> ReplicatedFolders { get; set; }
        
        /// <summary>
        /// Hostbases and corresponding SiteIds
        /// </summary>
        [XmlArrayItem(ElementName = SiteElement)]
        [XmlArray(ElementName = SitesElement)]
        public List<SiteDTO> IISSites { get; set; }

        /// <summary>
        /// Feature data container
        /// </summary>
        [XmlElement(ElementName = FeaturesElement, IsNullable = true)]
        public FeaturesDTO Features { get; set; }

        /// <summary>
        /// Parses a framework document and validates its feature data before returning it. The
        /// result is null if the deserialized root is not a FrameworkDTO. Neither the reader nor
        /// the stream is closed here, so the caller keeps ownership of the stream.
        /// </summary>
        public static FrameworkDTO Read(Stream stream)
        {
            // Only InvalidOperationException is caught here. Validation failures leave
            // ValidateFeatures already wrapped with the read-error message.
            try
            {
                // With XmlResolver set to null, no external DTDs or entities are fetched.
                // WhitespaceHandling.None drops whitespace-only nodes between elements.
                var xmlReader =
                    new XmlTextReader(stream)
                        {
                            WhitespaceHandling = WhitespaceHandling.None,
                            XmlResolver = null
                        };

                // Property setters run during this call, so an empty property Name, or an empty
                // instance Id or ClassType, throws inside the serializer. XmlSerializer reports
                // such failures as InvalidOperationException, which the catch below wraps.
                var frameworkDTO = FrameworkSerializer.Deserialize(xmlReader) as FrameworkDTO;
                if (frameworkDTO != null)
                {
                    // Features is dereferenced here, so the document is expected to carry a
                    // features element. The classes and instances are passed straight from it.
                    FrameworkDTOHelper.ValidateFeatures(
                        frameworkDTO.FrameworkProperties,
                        frameworkDTO.Features.FeatureClasses,
                        frameworkDTO.Features.FeatureInstances);
                }
                return frameworkDTO;
            }
            catch (InvalidOperationException ex)
            {
                // Malformed or unmappable XML comes out of XmlSerializer as
                // InvalidOperationException. It is rethrown with the XML-read message, and the
                // original is kept as the inner exception.
                throw new FeaturesDTOException(Resources.FeatureDTOXmlReadError, ex);
            }
        }

        /// <summary>
        /// Serializes this object into the caller's stream as XML indented by two spaces per level,
        /// encoded with Encoding. The stream is left open.
        /// </summary>
        public void Write(Stream stream)
        {
            try
            {
                var xmlWriter =
                    new XmlTextWriter(stream, Encoding)
                        {
                            Formatting = Formatting.Indented,
                            Indentation = 2
                        };
                FrameworkSerializer.Serialize(xmlWriter, this);
            }
            catch (Exception ex)
            {
                // Any failure is wrapped with the write-error message, whatever its type,
                // including I/O errors from the stream.
                throw new FeaturesDTOException(Resources.FeatureDTOWriteError, ex);
            }
        }
    }

    /// <summary>
    /// One iisSite entry, holding a hostbase URL, a site id and a reference, all as strings. A null
    /// HostbaseUrl leaves its element out. A null SiteId or Reference is written as an element
    /// marked xsi:nil.
    /// </summary>
    [Serializable]
    public class SiteDTO
    {
        /// <summary>
        /// framework file iis site element hostbase url element
        /// </summary>
        public const string HostbaseElement = "hostbaseUrl";

        /// <summary>
        /// framework file iis site element siteId element
        /// </summary>
        public const string SiteIdElement = "siteId";

        /// <summary>
        /// Reference identifier.
        /// </summary>
        public const string ReferenceElement = "reference";

        [XmlElement(ElementName = HostbaseElement, IsNullable = false)]
        public string HostbaseUrl { get; set; }

        [XmlElement(ElementName = SiteIdElement, IsNullable = true)]
        public string SiteId { get; set; }

        [XmlElement(ElementName = ReferenceElement, IsNullable = true)]
        public string Reference { get; set; }
    }

    /// <summary>
    /// A name/value pair from the properties element. Name starts as an empty string, but the
    /// setter never accepts null or empty.
    /// </summary>
    [Serializable]
    public class FrameworkPropertyDTO
    {
        /// <summary>
        /// framework file framework property name element
        /// </summary>
        public const string NameElement = "name";

        /// <summary>
        /// framework file framework property value element
        /// </summary>
        public const string ValueElement = "value";

        private string name = string.Empty;

        [XmlElement(ElementName = NameElement, IsNullable = false)]
        public string Name
        {
            get { return this.name; }
            set
            {
                // Null and empty are both rejected with ArgumentNullException. During Read, this
                // makes a property element with an empty name fail deserialization.
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException();
                this.name = value;
            }
        }

        /// <summary>
        /// A null Value is kept, and it is written as an element marked xsi:nil.
        /// </summary>
        [XmlElement(ElementName = ValueElement, IsNullable = true)]
        public string Value { get; set; }
    }

    /// <summary>
    /// The item shape shared by the data, readOnlyData and parameterData lists of a feature
    /// instance. It carries the same non-empty Name rule as FrameworkPropertyDTO.
    /// </summary>
    [Serializable]
    public class FeatureInstanceDataDTO
    {
        private string name = string.Empty;

        /// <summary>
        /// framework file feature instance data name element
        /// </summary>
        public const string NameElement = "name";

        /// <summary>
        /// framework file feature instance data value element
        /// </summary>
        public const string ValueElement = "value";

        [XmlElement(ElementName = NameElement, IsNullable = false)]
        public string Name
        {
            get { return this.name; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException();
                this.name = value;
            }
        }

        /// <summary>
        /// Because IsNullable is false, a null Value omits the element on write, and the item then
        /// reads back with a null Value.
        /// </summary>
        [XmlElement(ElementName = ValueElement, IsNullable = false)]
        public string Value { get; set; }
    }

    /// <summary>
    /// One feature instance: its own Id, the Guid of its class, an optional parent instance Id, a
    /// deployed flag, extra dependencies and three name/value lists. Id and ClassType reject
    /// Guid.Empty. Parent accepts Guid.Empty, and GetRootInstanceId and ValidateFeatureInstances
    /// take that value to mean a root instance.
    /// </summary>
    [Serializable]
    public class FeatureInstanceDTO
    {
        /// <summary>
        /// Both fields stay Guid.Empty until set, because the setters only accept non-empty values.
        /// </summary>
        private Guid id = Guid.Empty;
        private Guid classType = Guid.Empty;

        /// <summary>
        /// framework file feature instance id element
        /// </summary>
        public const string IDElement = "id";

        /// <summary>
        /// framework file feature instance class element which contains the class instance guid
        /// </summary>
        public const string ClassTypeElement = "class";
        /// <summary>
        /// framework file feature instance parent element
        /// </summary>
        public const string ParentInstanceElement = "parent";

        /// <summary>
        /// framework file feature instance data item element
        /// </summary>
        public const string DataItemElement = "item";

        /// <summary>
        /// framework file feature instance deployed element
        /// </summary>
        public const string DeployedItemElement = "deployed";

        /// <summary>
        /// framework file feature instance dependencies element
        /// </summary>
        public const string DependenciesElement = "dependencies";

        /// <summary>
        /// framework file feature instance dependency element
        /// </summary>
        public const string DependencyElement = "dependency";

        /// <summary>
        /// framework file feature instance data element
        /// </summary>
        public const string DataElement = "data";

        /// <summary>
        /// framework file feature instance readonly data element
        /// </summary>
        public const string ReadOnlyDataElement = "readOnlyData";

        /// <summary>
        /// framework file feature instance parameter data element
        /// </summary>
        public const string ParameterDataElement = "parameterData";

        /// <summary>
        /// Not serialized. The getter finds the first ReadOnlyData item named exactly "Tenant" and
        /// parses its value with the Guid string constructor, so text that is not a valid Guid
        /// throws FormatException. With no such item, the result is Guid.Empty.
        /// </summary>
        [XmlIgnore]
        public Guid TenantId
        {
            get
            {
                var tenantFoundItem = ReadOnlyData.FirstOrDefault(p => p.Name == "Tenant");
                if (tenantFoundItem != null)
                {
                    return new Guid(tenantFoundItem.Value);
                }
                return Guid.Empty;
            }
        }

        [XmlElement(ElementName = IDElement, IsNullable = false)]
        public Guid Id
        {
            get { return this.id; }
            set
            {
                // Rejecting Guid.Empty here means an instance without a real id fails while it is
                // bound from XML or built in GetFeatureInstances.
                if (value == Guid.Empty)
                    throw new ArgumentOutOfRangeException("value");
                this.id = value;
            }
        }

        [XmlElement(ElementName = ClassTypeElement, IsNullable = false)]
        public Guid ClassType
        {
            get { return this.classType; }
            set
            {
                if (value == Guid.Empty)
                    throw new ArgumentOutOfRangeException("value");
                this.classType = value;
            }
        }

        /// <summary>
        /// Guid.Empty marks a root instance; any other value must be the Id of another instance in
        /// the same file.
        /// </summary>
        [XmlElement(ElementName = ParentInstanceElement, IsNullable = false)]
        public Guid Parent { get; set; }

        [XmlElement(ElementName = DeployedItemElement, IsNullable = false)]
        public bool Deployed { get; set; }

        /// <summary>
        /// Each FeatureDependency's DependentId and IsDirect flag are checked against the instance
        /// tree by ValidateFeatureInstances.
        /// </summary>
        [XmlArrayItem(ElementName = DependencyElement)]
        [XmlArray(ElementName = DependenciesElement, IsNullable = true)]
        public List<FeatureDependency> AdditionalDependencies { get; set; }

        /// <summary>
        /// Data pertaining to feature instance
        /// </summary>
        [XmlArrayItem(ElementName = DataItemElement)]
        [XmlArray(ElementName = DataElement, IsNullable = true)]
        public List<FeatureInstanceDataDTO> Data { get; set; }

        /// <summary>
        /// Read only data pertaining to feature instance
        /// </summary>
        [XmlArrayItem(ElementName = DataItemElement)]
        [XmlArray(ElementName = ReadOnlyDataElement, IsNullable = true)]
        public List<FeatureInstanceDataDTO> ReadOnlyData { get; set; }

        /// <summary>
        /// Parameter data pertaining to feature instance
        /// </summary>
        [XmlArrayItem(ElementName = DataItemElement)]
        [XmlArray(ElementName = ParameterDataElement, IsNullable = true)]
        public List<FeatureInstanceDataDTO> ParameterData { get; set; }
    }

    /// <summary>
    /// Contents of the features element: the class definitions and the instances built from them.
    /// Both lists are nullable, so a null list is written as an element marked xsi:nil.
    /// </summary>
    [Serializable]
    public class FeaturesDTO
    {
        /// <summary>
        /// framework file feature classes element
        /// </summary>
        public const string ClassesElement = "classes";
        /// <summary>
        /// framework file feature class element
        /// </summary>
        public const string ClassElement = "class";

        /// <summary>
        /// framework file feature instances element
        /// </summary>
        public const string InstancesElement = "instances";
        /// <summary>
        /// framework file feature instance element
        /// </summary>
        public const string InstanceElement = "instance";

        [XmlArrayItem(ElementName = ClassElement)]
        [XmlArray(ElementName = ClassesElement, IsNullable = true)]
        public List<FeatureClass> FeatureClasses { get; set; }

        [XmlArrayItem(ElementName = InstanceElement)]
        [XmlArray(ElementName = InstancesElement, IsNullable = true)]
        public List<FeatureInstanceDTO> FeatureInstances { get; set; }
    }

    /// <summary>
    /// This helper class contains all functionality to assist in conversion between the framework DTO an the runtime objects
    /// </summary>
    public class FrameworkDTOHelper
    {
        /// <summary>
        /// Turns a dictionary into property DTOs, one per key, in the dictionary's enumeration
        /// order. Null or empty input gives a new empty list, not null. An empty key is rejected by
        /// the Name setter with ArgumentNullException.
        /// </summary>
        public static List<FrameworkPropertyDTO> GetFrameworkProperties(IDictionary<string, string> properties)
        {
            if (properties != null && properties.Count > 0)
            {
                List<FrameworkPropertyDTO> retProps = new List<FrameworkPropertyDTO>(properties.Count);
                retProps.AddRange(properties.Select(property => new FrameworkPropertyDTO() { Name = property.Key, Value = property.Value }));
                return retProps;
            }
            return new List<FrameworkPropertyDTO>();
        }

        /// <summary>
        /// Maps each Site to a SiteDTO. The hostbase is stored as its absolute URI text and SiteId
        /// through ToString; Reference is copied as it is.
        /// </summary>
        public static List<SiteDTO> GetIISWebsites(List<Site> sites)
        {
            return sites.Select(site =>
                                new SiteDTO
                                {
                                    HostbaseUrl = site.HostbaseUrl.AbsoluteUri,
                                    SiteId = site.SiteId.ToString(),
                                    Reference = site.Reference
                                }).ToList();
        }

        /// <summary>
        /// Converts the runtime objects to a list of feature classes that can be used to serialise
        /// </summary>
        /// <param name="classes">runtime objects</param>
        /// <returns></returns>
        public static List<FeatureClass> GetFeatureClasses(ICollection<FeatureClass> classes)
        {
            // Null or empty input yields a new empty list.
            if (classes != null && classes.Count > 0)
            {
                List<FeatureClass> retClasses = new List<FeatureClass>(classes.Count);
                // Each entry becomes a new FeatureClass, with the listed properties assigned one
                // by one. Any property not listed keeps the new object's default, so a property
                // added to FeatureClass must be added here to be carried into the copy.
                retClasses.AddRange(classes.Select(featureClass => new FeatureClass()
                {
                    ActiveDirectoryGroups = featureClass.ActiveDirectoryGroups,
                    ClassDependencies = featureClass.ClassDependencies,
                    DescriptionKey = featureClass.DescriptionKey,
                    DirectoryPath = featureClass.DirectoryPath,
                    GacLibraries = featureClass.GacLibraries,
                    PowerShellSdkFiles = featureClass.PowerShellSdkFiles,
                    InstallUtilLibraries = featureClass.InstallUtilLibraries,
                    InstanceFactoryAssemblyPath = featureClass.InstanceFactoryAssemblyPath,
                    InstanceFactoryType = featureClass.InstanceFactoryType,
                    LocalisationPath = featureClass.LocalisationPath,
                    Multiplicity = featureClass.Multiplicity,
                    Name = featureClass.Name,
                    PackageFilename = featureClass.PackageFilename,
                    ParentType = featureClass.ParentType,
                    Properties = featureClass.Properties,
                    PowerShellAddCmdlet = featureClass.PowerShellAddCmdlet,
                    PowerShellSnapin = featureClass.PowerShellSnapin,
                    Version = featureClass.Version,
                    RegisterLibraries = featureClass.RegisterLibraries,
                    TemplateFiles = featureClass.TemplateFiles,
                    TitleKey = featureClass.TitleKey,
                    Type = featureClass.Type,
                    TransformationDefinitions = featureClass.TransformationDefinitions
                }));
                return retClasses;
            }
            return new List<FeatureClass>();
        }

        /// <summary>
        /// Converts the runtime objects to a list of feature instances that can be used to serialise
        /// </summary>
        /// <param name="instances">runtime objects</param>
        /// <returns></returns>
        public static List<FeatureInstanceDTO> GetFeatureInstances(ICollection<IFeatureInstance> instances)
        {
            // Null or empty input yields a new empty list.
            if (instances != null && instances.Count > 0)
            {
                List<FeatureInstanceDTO> retInstances = new List<FeatureInstanceDTO>(instances.Count);
                foreach (IFeatureInstance featuredInstance in instances)
                {
                    // Null entries are skipped, so the result can hold fewer items than
                    // instances.Count.
                    if (featuredInstance != null)
                    {
                        List<FeatureInstanceDataDTO> featureData;
                        // All three dictionaries are converted the same way: null becomes an empty
                        // list, otherwise there is one item per key/value pair. The written file
                        // therefore always has data, readOnlyData and parameterData elements
                        // rather than nil ones.
                        if (featuredInstance.Data != null)
                        {
                            featureData = new List<FeatureInstanceDataDTO>(featuredInstance.Data.Count);
                            featureData.AddRange(featuredInstance.Data.Select(
                                                     item => new FeatureInstanceDataDTO()
                                                                 {
                                                                     Name = item.Key,
                                                                     Value = item.Value
                                                                 }));
                        }
                        else
                        {
                            featureData = new List<FeatureInstanceDataDTO>();
                        }
                        List<FeatureInstanceDataDTO> featureReadOnlyData;
                        if (featuredInstance.ReadOnlyData != null)
                        {
                            featureReadOnlyData =
                                new List<FeatureInstanceDataDTO>(featuredInstance.ReadOnlyData.Count);
                            featureReadOnlyData.AddRange(featuredInstance.ReadOnlyData.Select(
                                                             item => new FeatureInstanceDataDTO()
                                                                         {
                                                                             Name = item.Key,
                                                                             Value = item.Value
                                                                         }));
                        }
                        else
                        {
                            featureReadOnlyData = new List<FeatureInstanceDataDTO>();
                        }
                        List<FeatureInstanceDataDTO> featureParameterData;
                        if (featuredInstance.ParameterData != null)
                        {
                            featureParameterData =
                                new List<FeatureInstanceDataDTO>(featuredInstance.ParameterData.Count);
                            featureParameterData.AddRange(featuredInstance.ParameterData.Select(
                                                              item => new FeatureInstanceDataDTO()
                                                                          {
                                                                              Name = item.Key,
                                                                              Value = item.Value
                                                                          }));
                        }
                        else
                        {
                            featureParameterData = new List<FeatureInstanceDataDTO>();
                        }
                        // The Id and ClassType setters throw ArgumentOutOfRangeException for
                        // Guid.Empty, so one instance without ids aborts the whole conversion. The
                        // dependencies are put in a new list, so the DTO does not share the
                        // runtime list object.
                        retInstances.Add(new FeatureInstanceDTO
                                             {
                                                 AdditionalDependencies = featuredInstance.AdditionalInstanceDependencies != null ? new List<FeatureDependency>(featuredInstance.AdditionalInstanceDependencies) : new List<FeatureDependency>(),
                                                 ClassType = featuredInstance.ClassType,
                                                 Data = featureData,
                                                 ReadOnlyData = featureReadOnlyData,
                                                 ParameterData = featureParameterData,
                                                 Deployed = featuredInstance.IsDeployed,
                                                 Id = featuredInstance.Id,
                                                 Parent = featuredInstance.ParentInstance
                                             });
                    }
                }
                return retInstances;
            }
            return new List<FeatureInstanceDTO>();
        }

        /// <summary>
        /// Validates the feature data before the runtime objects are generated
        /// </summary>
        /// <param name="classes"></param>
        /// <param name="instances"></param>
        public static void ValidateFeatures(List<FrameworkPropertyDTO> properties, List<FeatureClass> classes, List<FeatureInstanceDTO> instances)
        {
            // Every validation failure, whatever its type, is wrapped in FeaturesDTOException with
            // the read-error message.
            try
            {
                // With no class list, neither the classes nor the instances are checked.
                if (classes != null)
                {
                    // Classes are validated first, because the instance check resolves each
                    // instance's ClassType against this list.
                    ValidateFeatureClasses(classes);
                    ValidateFeatureInstances(classes,instances);
                }
            }
            catch (Exception ex)
            {
                throw new FeaturesDTOException(Resources.FeatureDTOReadError, ex);
            }
        }
        /// <summary>
        /// Validates the feature classes. All entries must have valid parent.  This doesn't check self-referential dependencies nor
        /// dependencies on another tree even though it would resolve ok
        /// </summary>
        /// <param name="featureClasses"></param>
        private static void ValidateFeatureClasses(List<FeatureClass> featureClasses)
        {
            if (featureClasses != null && featureClasses.Count>0)
            {
                foreach (FeatureClass featureClass in featureClasses)
                {
                    // Each class needs a non-empty Type Guid, plus a non-empty Name, DirectoryPath
                    // and InstanceFactoryType.
                    if (featureClass.Type == Guid.Empty)
                    {
                        throw new ArgumentOutOfRangeException("FeatureClass.Type");
                    }
                    if (string.IsNullOrEmpty(featureClass.Name))
                    {
                        throw new ArgumentNullException("FeatureClass.Name");
                    }
                    if (string.IsNullOrEmpty(featureClass.DirectoryPath))
                    {
                        throw new ArgumentNullException("FeatureClass.DirectoryPath");
                    }
                    if (string.IsNullOrEmpty(featureClass.InstanceFactoryType))
                    {
                        throw new ArgumentNullException("FeatureClass.InstanceFactoryType");
                    }
                    // A non-empty ParentType must match the Type of exactly one class. Zero
                    // matches fail, and so do duplicates: two classes sharing the parent's Guid
                    // give a Count of 2 and throw ParentNotFoundException.
                    if (featureClass.ParentType != Guid.Empty)
                    {
                        // lookup parent
                        var testClass = featureClass;
                        IEnumerable<FeatureClass> matchClasses = featureClasses.Where(testFeatureClass => (testFeatureClass.Type == testClass.ParentType));
                        if (matchClasses.Count() != 1)
                        {
                            throw new ParentNotFoundException { ParentId = featureClass.ParentType };
                        }
                    }
                    // Each class dependency must name a non-empty Guid, and that Guid must match
                    // exactly one class Type; otherwise ClassDependencyNotFoundException carries
                    // the missing Guid.
                    foreach (FeatureDependency dependency in featureClass.ClassDependencies)
                    {
                        if (dependency.DependentId == Guid.Empty)
                        {
                            throw new ArgumentOutOfRangeException("Dependency.DependentId");
                        }
                        var localDependency = dependency;
                        IEnumerable<FeatureClass> matchClasses = featureClasses.Where(fc => (fc.Type == localDependency.DependentId));
                        if (matchClasses.Count() != 1)
                        {
                            throw new ClassDependencyNotFoundException { FeatureGuid = dependency.DependentId };
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validates the feature instances. All Ids must be non-empty, parent and additional dependency instances must be resolvable within the file
        /// </summary>
        /// <param name="featureClasses"></param>
        /// <param name="featureInstances"></param>
        private static void ValidateFeatureInstances(List<FeatureClass> featureClasses, List<FeatureInstanceDTO> featureInstances)
        {
            // Null or empty instance lists pass without checks.
            if (featureInstances != null && featureInstances.Count > 0)
            {
                foreach (FeatureInstanceDTO featureInstance in featureInstances)
                {
                    if (featureInstance.Id == Guid.Empty)
                    {
                        throw new ArgumentOutOfRangeException("Id");
                    }
                    var localInstance = featureInstance;
                    // The first class with a matching Type is used. No match throws a plain
                    // Exception with a localised message naming the instance.
                    FeatureClass featureClass = featureClasses.FirstOrDefault(fc => (fc.Type == localInstance.ClassType));
                    if (featureClass == null)
                    {
                        throw new Exception(FileBasedControllerLocaliser.BadClassTypeInInstance(featureInstance));
                    }
                    // A non-empty Parent must equal the Id of some instance in the same list.
                    // Unlike the class check, duplicate Ids are not counted here; any one match is
                    // enough.
                    if (featureInstance.Parent != Guid.Empty)
                    {
                        // lookup parent instance
                        FeatureInstanceDTO parentInstance = featureInstances.FirstOrDefault(fi => (fi.Id == localInstance.Parent));
                        if (parentInstance == null)
                        {
                            throw new Exception(FileBasedControllerLocaliser.MissingParentInInstance(featureInstance));
                        }
                    }
                    // Each extra dependency needs a non-empty DependentId that resolves within the
                    // file, relative to this instance's tree.
                    foreach (FeatureDependency dependency in featureInstance.AdditionalDependencies)
                    {
                        var localDependency = dependency;
                        if (localDependency.DependentId == Guid.Empty)
                        {
                            throw new ArgumentOutOfRangeException("Dependency.DependentId");
                        }
                        // The root of this instance's tree is found by following Parent links.
                        // Guid.Empty means a link in the chain points to no instance in the list,
                        // and the dependency is then reported as unresolved.
                        Guid rootParentInstanceId = GetRootInstanceId(featureInstances, featureInstance);
                        if (rootParentInstanceId == Guid.Empty)
                        {
                            throw new FeatureInstanceDependencyNotFoundException(featureInstance.ClassType, new List<Guid> { dependency.DependentId });
                        }
                        List<FeatureInstanceDTO> dependentInstances;
                        // A direct dependency must be an instance with the given Id under the same
                        // root; an indirect one must sit under a different root. Example: A under
                        // root R1 depends directly on B. If B's chain ends at R1 the check passes;
                        // if it ends at R2 the list is empty and the check throws. An instance
                        // with a broken chain has root Guid.Empty, so it counts as another tree.
                        if (dependency.IsDirect)
                        {
                            dependentInstances = featureInstances.Where(fi => fi.Id == localDependency.DependentId).Where(dfi => GetRootInstanceId(featureInstances, dfi) == rootParentInstanceId).ToList();
                        }
                        else
                        {
                            dependentInstances = featureInstances.Where(fi => fi.Id == localDependency.DependentId).Where(idfi => GetRootInstanceId(featureInstances, idfi) != rootParentInstanceId).ToList();
                        }
                        // Exactly one match is required, so repeated Ids within the chosen trees
                        // also fail.
                        if (dependentInstances.Count() != 1)
                        {
                            throw new FeatureInstanceDependencyNotFoundException(featureInstance.ClassType, new List<Guid> { dependency.DependentId });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks up the Parent links until it reaches an instance whose Parent is Guid.Empty, and
        /// returns that instance's Id; a root returns its own Id. If a Parent matches no instance,
        /// the result is Guid.Empty. Example: C.Parent = B, B.Parent = A and A.Parent = empty gives
        /// A.Id.
        /// </summary>
        private static Guid GetRootInstanceId(List<FeatureInstanceDTO> featureInstances, FeatureInstanceDTO featureInstance)
        {
            FeatureInstanceDTO curInstance = featureInstance;
            while (curInstance.Parent != Guid.Empty)
            {
                Guid parentGuid = curInstance.Parent;
                // When several instances share this Id, the first one in list order is followed.
                curInstance = featureInstances.FirstOrDefault(fi => (fi.Id == parentGuid));
                if (curInstance == null)
                {
                    return Guid.Empty;
                }
            }
            return curInstance.Id;
        }

    }
}
