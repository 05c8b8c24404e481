/*
 * Gives typed read and write access to named entries of a ResourceDto, whose string-keyed indexer
 * holds every value as object. Each entry's key is one of the public static strings declared
 * first. Each Get method reads its key through the indexer and casts the result to the member's
 * type, and each Set method converts the value to object and writes it back under the same key.
 * The DTO is the only state involved, so a Get returns whatever was last stored under its key,
 * whether by a Set here or by any other writer of that indexer. If that writer stored an object of
 * another type, the cast in Get fails at read time with InvalidCastException.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// Each accessor refers to its key through the constant rather than through a literal, so
    /// changing a constant's value moves both the Get and the Set of that entry together.
    /// </summary>
    public static class BaseResourceDtoExtensions
    {
        /// <summary>
        /// Keys are all-lowercase strings handed unchanged to the ResourceDto indexer; no accessor
        /// transforms them.
        /// </summary>
        public static readonly string IdElement = "id";

		public static readonly string TitleElement = "title";

		public static readonly string PathElement = "path";

		public static readonly string SummaryElement = "summary";

		public static readonly string LinkElement = "link";

		public static readonly string ResourceTypeElement = "resourcetype";

		public static readonly string ContentLocationElement = "contentlocation";

		/// <summary>
		/// Key of the list read by GetImages; it is a different string from ImageElement, which
		/// keys the single ImageDto.
		/// </summary>
		public static readonly string ImagesElement = "images";

		/// <summary>
		/// Holds the same string as ImageElement below, so code using this constant as a key on the
		/// resource addresses the same entry that GetImage and SetImage read and write.
		/// </summary>
		public static readonly string ImageItemElement = "image";

        /// <summary>
        /// Despite the item-style name, GetImageHash and SetImageHash use this key directly on the
        /// resource.
        /// </summary>
        public static readonly string ImageHashItemElement = "imagehash";

		public static readonly string PlaysFileTypesElement = "playsfiletypes";

		public static readonly string FileTypeElement = "filetype";

		/// <summary>
		/// Key of the RadeDto entry; LaunchRadeElement is a separate key that holds the
		/// LaunchRadeDto.
		/// </summary>
		public static readonly string RadeElement = "rade";

		public static readonly string KeywordsElement = "keywords";

		public static readonly string KeywordItemElement = "keyword";

		public static readonly string PropertiesElement = "properties";

		public static readonly string PropertyItemElement = "property";

		public static readonly string ClientTypesElement = "clienttypes";

		public static readonly string ClientTypeItemElement = "clienttype";

		/// <summary>
		/// First key whose accessors use bool?, so its entry may hold either a boxed bool or null.
		/// </summary>
		public static readonly string EnabledElement = "enabled";

		public static readonly string LaunchIcaElement = "launchica";

		public static readonly string LaunchRadeElement = "launchrade";

		public static readonly string ImageElement = "image";

		public static readonly string IconElement = "icon";

		public static readonly string MachinePowerOffElement = "machinepoweroff";

		public static readonly string FeaturedElement = "featured";

		public static readonly string WorkflowEnabledElement = "workflowenabled";

		public static readonly string WorkflowWithoutClientInteractionElement = "workflowwithoutclientinteraction";

		public static readonly string AccessOneTimeTicketElement = "accessonetimeticket";

		public static readonly string FollowMeDataAccessElement = "followmedataaccess";

		public static readonly string DesktopInfoElement = "desktopinfo";

		public static readonly string VPreferElement = "vprefer";

		public static readonly string AssignDesktopElement = "assigndesktop";

        public static readonly string AggregatedResourceElement = "aggregatedresource";

        public static readonly string PublisherResourceIdElement = "publisherresourceid";

        public static readonly string PublisherNameElement = "publishername";

        /// <summary>
        /// The string is mandatory while the constant and its accessors say MandatoryResource;
        /// lookups go by the string only.
        /// </summary>
        public static readonly string MandatoryResourceElement = "mandatory";

        public static readonly string ShowOnDesktopElement = "showondesktop";

        public static readonly string ShowOnStartMenuElement = "showonstartmenu";

        public static readonly string StartMenuRootElement = "startmenuroot";

        public static readonly string StartMenuPathElement = "startmenupath";

        /// <summary>
        /// Passes the indexer's result straight through the cast; a null entry comes back as null,
        /// because casting a null reference to string succeeds.
        /// </summary>
        public static string GetId(
            this ResourceDto resourceDto)
        {
            return (string)resourceDto[BaseResourceDtoExtensions.IdElement];
        }

        /// <summary>
        /// The (object) cast only widens the static type so the object-typed indexer accepts the
        /// string; no conversion of the value takes place.
        /// </summary>
        public static void SetId(
            this ResourceDto resourceDto,
            string value)
        {
            resourceDto[BaseResourceDtoExtensions.IdElement] = (object)value;
        }

        public static string GetTitle(
            this ResourceDto resourceDto)
        {
            return (string)resourceDto[BaseResourceDtoExtensions.TitleElement];
        }

        public static void SetTitle(
            this ResourceDto resourceDto,
            string value)
        {
            resourceDto[BaseResourceDtoExtensions.TitleElement] = (object)value;
        }

        public static string GetPath(
            this ResourceDto resourceDto)
        {
            return (string)resourceDto[BaseResourceDtoExtensions.PathElement];
        }

        public static void SetPath(
            this ResourceDto resourceDto,
            string value)
        {
            resourceDto[BaseResourceDtoExtensions.PathElement] = (object)value;
        }

        public static string GetSummary(
            this ResourceDto resourceDto)
        {
            return (string)resourceDto[BaseResourceDtoExtensions.SummaryElement];
        }

        public static void SetSummary(
            this ResourceDto resourceDto,
            string value)
        {
            resourceDto[BaseResourceDtoExtensions.SummaryElement] = (object)value;
        }

        /// <summary>
        /// The cast is to LinkDto, so an entry of any other type, such as one written directly
        /// through the indexer, throws InvalidCastException here rather than when it was stored.
        /// </summary>
        public static LinkDto GetLink(
            this ResourceDto resourceDto)
        {
            return (LinkDto)resourceDto[BaseResourceDtoExtensions.LinkElement];
        }

        public static void SetLink(
            this ResourceDto resourceDto,
            LinkDto value)
        {
            resourceDto[BaseResourceDtoExtensions.LinkElement] = (object)value;
        }

        public static string GetResourceType(
            this ResourceDto resourceDto)
        {
            return (string)resourceDto[BaseResourceDtoExtensions.ResourceTypeElement];
        }

        public static void SetResourceType(
            this ResourceDto resourceDto,
            string value)
        {
            resourceDto[BaseResourceDtoExtensions.ResourceTypeElement] = (object)value;
        }

        public static string GetContentLocation(
            this ResourceDto resourceDto)
        {
            return (string)resourceDto[BaseResourceDtoExtensions.ContentLocationElement];
        }

        public static void SetContentLocation(
            this ResourceDto resourceDto,
            string value)
        {
            resourceDto[BaseResourceDtoExtensions.ContentLocationElement] = (object)value;
        }

        /// <summary>
        /// The cast needs the stored object to be a List&lt;ImageDataDto&gt; or a subclass of it,
        /// so an array or another collection holding the same items fails the cast.
        /// </summary>
        public static List<ImageDataDto> GetImages(
            this ResourceDto resourceDto)
        {
            return (List<ImageDataDto>)resourceDto[BaseResourceDtoExtensions.ImagesElement];
        }

        /// <summary>
        /// A null list is passed on to the indexer like any other value; no check is made here.
        /// </summary>
        public static void SetImages(
            this ResourceDto resourceDto,
            List<ImageDataDto> value)
        {
            resourceDto[BaseResourceDtoExtensions.ImagesElement] = (object)value;
        }

        /// <summary>
        /// Follows the same cast rule as GetImages, with FileTypeDto items under the playsfiletypes
        /// key.
        /// </summary>
        public static List<FileTypeDto> GetPlaysFileTypes(
            this ResourceDto resourceDto)
        {
            return (List<FileTypeDto>)resourceDto[BaseResourceDtoExtensions.PlaysFileTypesElement];
        }

        public static void SetPlaysFileTypes(
            this ResourceDto resourceDto,
            List<FileTypeDto> value)
        {
            resourceDto[BaseResourceDtoExtensions.PlaysFileTypesElement] = (object)value;
        }

        public static RadeDto GetRade(
            this ResourceDto resourceDto)
        {
            return (RadeDto)resourceDto[BaseResourceDtoExtensions.RadeElement];
        }

        public static void SetRade(
            this ResourceDto resourceDto,
            RadeDto value)
        {
            resourceDto[BaseResourceDtoExtensions.RadeElement] = (object)value;
        }

        /// <summary>
        /// Keywords and client types are both List&lt;string&gt; under different keys, so the cast
        /// alone cannot tell a value that was written under the wrong one of the two.
        /// </summary>
        public static List<string> GetKeywords(
            this ResourceDto resourceDto)
        {
            return (List<string>)resourceDto[BaseResourceDtoExtensions.KeywordsElement];
        }

        public static void SetKeywords(
            this ResourceDto resourceDto,
            List<string> value)
        {
            resourceDto[BaseResourceDtoExtensions.KeywordsElement] = (object)value;
        }

        public static List<PropertyDto> GetProperties(
            this ResourceDto resourceDto)
        {
            return (List<PropertyDto>)resourceDto[BaseResourceDtoExtensions.PropertiesElement];
        }

        public static void SetProperties(
            this ResourceDto resourceDto,
            List<PropertyDto> value)
        {
            resourceDto[BaseResourceDtoExtensions.PropertiesElement] = (object)value;
        }

        public static List<string> GetClientTypes(
            this ResourceDto resourceDto)
        {
            return (List<string>)resourceDto[BaseResourceDtoExtensions.ClientTypesElement];
        }

        public static void SetClientTypes(
            this ResourceDto resourceDto,
            List<string> value)
        {
            resourceDto[BaseResourceDtoExtensions.ClientTypesElement] = (object)value;
        }

        /// <summary>
        /// Casting object to bool? unboxes. A boxed true reads as true and a null entry reads as
        /// null; for example, SetEnabled(false) followed by GetEnabled() gives false, not null.
        /// </summary>
        public static bool? GetEnabled(
            this ResourceDto resourceDto)
        {
            return (bool?)resourceDto[BaseResourceDtoExtensions.EnabledElement];
        }

        /// <summary>
        /// Boxing a bool? that has a value produces a plain boxed bool, and boxing one without a
        /// value yields a null reference, so the indexer receives either a bool or null.
        /// </summary>
        public static void SetEnabled(
            this ResourceDto resourceDto,
            bool? value)
        {
            resourceDto[BaseResourceDtoExtensions.EnabledElement] = (object)value;
        }

        /// <summary>
        /// launchica and launchrade are separate keys, so one resource can hold a LaunchIcaDto and
        /// a LaunchRadeDto at the same time.
        /// </summary>
        public static LaunchIcaDto GetLaunchIca(
            this ResourceDto resourceDto)       
        {
            return (LaunchIcaDto)resourceDto[BaseResourceDtoExtensions.LaunchIcaElement];
        }

        public static void SetLaunchIca(
            this ResourceDto resourceDto,
            LaunchIcaDto value)      
        {
            resourceDto[BaseResourceDtoExtensions.LaunchIcaElement] = (object)value;
        }

        public static LaunchRadeDto GetLaunchRade(
            this ResourceDto resourceDto)      
        {
            return (LaunchRadeDto)resourceDto[BaseResourceDtoExtensions.LaunchRadeElement];
        }

        public static void SetLaunchRade(
            this ResourceDto resourceDto,
            LaunchRadeDto value)      
        {
            resourceDto[BaseResourceDtoExtensions.LaunchRadeElement] = (object)value;
        }

        /// <summary>
        /// The cast expects ImageDto, so anything else stored under image, whichever constant was
        /// used to store it, throws here.
        /// </summary>
        public static ImageDto GetImage(
            this ResourceDto resourceDto)       
        {
            return (ImageDto)resourceDto[BaseResourceDtoExtensions.ImageElement];
        }

        public static void SetImage(
            this ResourceDto resourceDto,
            ImageDto value)      
        {
            resourceDto[BaseResourceDtoExtensions.ImageElement] = (object)value;
        }

        public static IconDto GetIcon(
            this ResourceDto resourceDto)       
        {
            return (IconDto)resourceDto[BaseResourceDtoExtensions.IconElement];
        }

        public static void SetIcon(
            this ResourceDto resourceDto,
            IconDto value)      
        {
            resourceDto[BaseResourceDtoExtensions.IconElement] = (object)value;
        }

        public static MachinePowerOffDto GetMachinePowerOff(
            this ResourceDto resourceDto)      
        {
            return 
                (MachinePowerOffDto)resourceDto[BaseResourceDtoExtensions.MachinePowerOffElement];
        }

        public static void SetMachinePowerOff(
            this ResourceDto resourceDto,
            MachinePowerOffDto value)       
        {
            resourceDto[BaseResourceDtoExtensions.MachinePowerOffElement] = (object)value;
        }

        /// <summary>
        /// Like the other bool? getters, this returns null both for a stored null and for a null
        /// from the indexer.
        /// </summary>
        public static bool? GetFeatured(
            this ResourceDto resourceDto)
        {
            return (bool?)resourceDto[BaseResourceDtoExtensions.FeaturedElement];
        }

        public static void SetFeatured(
            this ResourceDto resourceDto,
            bool? value)
        {
            resourceDto[BaseResourceDtoExtensions.FeaturedElement] = (object)value;
        }

        public static bool? GetWorkflowEnabled(
            this ResourceDto resourceDto)
        {
            return (bool?)resourceDto[BaseResourceDtoExtensions.WorkflowEnabledElement];
        }

        public static void SetWorkflowEnabled(
            this ResourceDto resourceDto,
            bool? value)
        {
            resourceDto[BaseResourceDtoExtensions.WorkflowEnabledElement] = (object)value;
        }

        /// <summary>
        /// Each workflow flag has its own key, and neither accessor reads the other, so the two can
        /// be set independently.
        /// </summary>
        public static bool? GetWorkflowWithoutClientInteraction(
            this ResourceDto resourceDto)
        {
            return (bool?)resourceDto[BaseResourceDtoExtensions.WorkflowWithoutClientInteractionElement];
        }

        public static void SetWorkflowWithoutClientInteraction(
            this ResourceDto resourceDto,
            bool? value)
        {
            resourceDto[BaseResourceDtoExtensions.WorkflowWithoutClientInteractionElement] = (object)value;
        }

        /// <summary>
        /// Reads a string stored at the resource level under imagehash, not a value from inside the
        /// images list.
        /// </summary>
        public static string GetImageHash(
            this ResourceDto resourceDto)
        {
            return (string)resourceDto[BaseResourceDtoExtensions.ImageHashItemElement];
        }

        public static void SetImageHash(
            this ResourceDto resourceDto,
            string value)
        {
            resourceDto[BaseResourceDtoExtensions.ImageHashItemElement] = (object)value;
        }

        public static AccessOneTimeTicketDto GetAccessOneTimeTicket(
            this ResourceDto resourceDto)
        {
            return (AccessOneTimeTicketDto)resourceDto[BaseResourceDtoExtensions.AccessOneTimeTicketElement];
        }

        public static void SetAccessOneTimeTicket(
            this ResourceDto resourceDto,
            AccessOneTimeTicketDto value)
        {
            resourceDto[BaseResourceDtoExtensions.AccessOneTimeTicketElement] = (object)value;
        }

        public static FollowMeDataAccessDto GetFollowMeDataAccess(
            this ResourceDto resourceDto)
        {
            return (FollowMeDataAccessDto)resourceDto[BaseResourceDtoExtensions.FollowMeDataAccessElement];
        }

        public static void SetFollowMeDataAccess(
            this ResourceDto resourceDto,
            FollowMeDataAccessDto value)
        {
            resourceDto[BaseResourceDtoExtensions.FollowMeDataAccessElement] = (object)value;
        }

        public static DesktopInfoDto GetDesktopInfo(
            this ResourceDto resourceDto)
        {
            return (DesktopInfoDto)resourceDto[BaseResourceDtoExtensions.DesktopInfoElement];
        }

        public static void SetDesktopInfo(
            this ResourceDto resourceDto,
            DesktopInfoDto value)
        {
            resourceDto[BaseResourceDtoExtensions.DesktopInfoElement] = (object)value;
        }

        /// <summary>
        /// The setter is declared before its getter, unlike the other pairs; the order of
        /// declaration has no effect on behaviour.
        /// </summary>
        public static void SetVPrefer(
            this ResourceDto resourceDto,
            VPreferDto value)
        {
            resourceDto[BaseResourceDtoExtensions.VPreferElement] = (object)value;
        }

        public static VPreferDto GetVPrefer(
            this ResourceDto resourceDto)
        {
            return (VPreferDto)resourceDto[BaseResourceDtoExtensions.VPreferElement];
        }

        public static AssignDesktopDto GetAssignDesktop(
            this ResourceDto resourceDto)
        {
            return (AssignDesktopDto)resourceDto[BaseResourceDtoExtensions.AssignDesktopElement];
        }

        public static void SetAssignDesktop(
            this ResourceDto resourceDto,
            AssignDesktopDto value)
        {
            resourceDto[BaseResourceDtoExtensions.AssignDesktopElement] = (object)value;
        }

        public static bool? GetAggregatedResource(
            this ResourceDto resourceDto)
        {
            return (bool?)resourceDto[BaseResourceDtoExtensions.AggregatedResourceElement];
        }

        public static void SetAggregatedResource(
            this ResourceDto resourceDto,
            bool? value)
        {
            resourceDto[BaseResourceDtoExtensions.AggregatedResourceElement] = (object)value;
        }

        /// <summary>
        /// Kept under its own key, separate from id, so SetId leaves this value unchanged and the
        /// reverse also holds.
        /// </summary>
        public static string GetPublisherResourceId(
            this ResourceDto resourceDto)
        {
            return (string)resourceDto[BaseResourceDtoExtensions.PublisherResourceIdElement];
        }

        public static void SetPublisherResourceId(
            this ResourceDto resourceDto,
            string value)
        {
            resourceDto[BaseResourceDtoExtensions.PublisherResourceIdElement] = (object)value;
        }

        public static string GetPublisherName(
            this ResourceDto resourceDto)
        {
            return (string)resourceDto[BaseResourceDtoExtensions.PublisherNameElement];
        }

        public static void SetPublisherName(
            this ResourceDto resourceDto,
            string value)
        {
            resourceDto[BaseResourceDtoExtensions.PublisherNameElement] = (object)value;
        }

        public static bool? GetMandatoryResource(
            this ResourceDto resourceDto)
        {
            return (bool?)resourceDto[BaseResourceDtoExtensions.MandatoryResourceElement];
        }

        public static void SetMandatoryResource(
            this ResourceDto resourceDto,
            bool? value)
        {
            resourceDto[BaseResourceDtoExtensions.MandatoryResourceElement] = (object)value;
        }

        public static bool? GetShowOnDesktop(
            this ResourceDto resourceDto)
        {
            return (bool?)resourceDto[BaseResourceDtoExtensions.ShowOnDesktopElement];
        }

        public static void SetShowOnDesktop(
            this ResourceDto resourceDto,
            bool? value)
        {
            resourceDto[BaseResourceDtoExtensions.ShowOnDesktopElement] = (object)value;
        }

        /// <summary>
        /// The accessor names spell Startmenu while the constants spell StartMenu; both accessors
        /// use the showonstartmenu key.
        /// </summary>
        public static bool? GetShowOnStartmenu(
            this ResourceDto resourceDto)
        {
            return (bool?)resourceDto[BaseResourceDtoExtensions.ShowOnStartMenuElement];
        }

        public static void SetShowOnStartmenu(
            this ResourceDto resourceDto,
            bool? value)
        {
            resourceDto[BaseResourceDtoExtensions.ShowOnStartMenuElement] = (object)value;
        }

        /// <summary>
        /// Root and path are separate string entries; neither accessor combines them or checks one
        /// against the other.
        /// </summary>
        public static string GetStartmenuRoot(
            this ResourceDto resourceDto)
        {
            return (string)resourceDto[BaseResourceDtoExtensions.StartMenuRootElement];
        }

        public static void SetStartmenuRoot(
            this ResourceDto resourceDto,
            string value)
        {
            resourceDto[BaseResourceDtoExtensions.StartMenuRootElement] = (object)value;
        }

        public static string GetStartmenuPath(
            this ResourceDto resourceDto)
        {
            return (string)resourceDto[BaseResourceDtoExtensions.StartMenuPathElement];
        }

        public static void SetStartmenuPath(
            this ResourceDto resourceDto,
            string value)
        {
            // Like every setter in this class, it writes the key even when value is null, passing
            // null on to the indexer rather than skipping the write.
            resourceDto[BaseResourceDtoExtensions.StartMenuPathElement] = (object)value;
        }
    }
}
