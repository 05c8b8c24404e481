/*
 * Maps the schema and sample XML documents embedded in this assembly to their manifest resource
 * names, and opens them as streams. Each schema getter passes one of the schema name fields to
 * GetResourceStream, which asks the assembly holding this class for that resource. The sample
 * names have no getter of their own, so callers hand them to GetResourceStream directly. No state
 * is kept between calls: each call opens a new stream that the caller owns and should dispose. The
 * name fields are static readonly, so the static initializer sets them before any method here can
 * read them.
 */
using System.IO;
using System.Reflection;

namespace Obrotro.DeliveryServices.ResourcesCommon.Schema
{
    /// <summary>
    /// This class provides serveral accessable class member named after file in directories Obrotro.DeliveryServices.ResourcesCommon.Schema.Schemas
    /// and Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples, all class member is a read-only field containing the name of the corresponding
    /// embedded resource file, and there are methods to create a Stream to read the schema files.
    /// 
    /// By using these accessors, our code could hide the complex file address when trying to resolve a schema file or a example file, and we
    /// can get rid of writing error-prone plain text string in our code, and the class memeber will get name modifications/ suggestions by IDE 
    /// (like Visual Studio IntelliSense) as you type.
    /// </summary>
    public static class ResourcesCoreSchemaAccessor
    {
        /// <summary>
        /// Looks the name up among the manifest resources of the assembly that contains this class,
        /// not the caller's assembly, so code in another assembly still reads from this one. The
        /// name must match exactly, including case. An unknown name gives null rather than an
        /// exception, and every getter below passes that null straight back to its caller.
        /// </summary>
        public static Stream GetResourceStream(string location)
        {
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(location); 
        }

        /// <summary>
        /// Each schema getter is a one-line wrapper over GetResourceStream with a fixed name field.
        /// For example, GetLaunchDataSchema opens the resource named by LAUNCH_DATA_SCHEMA_LOCATION
        /// and returns null if that .xsd was not embedded under exactly that name.
        /// </summary>
        public static Stream GetLaunchDataSchema ()
        {
            return GetResourceStream(LAUNCH_DATA_SCHEMA_LOCATION);
        }

        public static Stream GetLaunchParamsSchema()
        {
            return GetResourceStream(LAUNCH_PARAMS_SCHEMA_LOCATION);
        }

        public static Stream GetMachinePowerOffSchema()
        {
            return GetResourceStream(MACHINE_POWER_OFF_SCHEMA_LOCATION);
        }

        public static Stream GetMachinePowerOffParamsSchema()
        {
            return GetResourceStream(MACHINE_POWER_OFF_PARAMS_SCHEMA_LOCATION);
        }

        public static Stream GetAssignDesktopParamsSchema()
        {
            return GetResourceStream(ASSIGN_DESKTOP_PARAMS_SCHEMA_LOCATION);
        }

        public static Stream GetAssignDesktopSchema()
        {
            return GetResourceStream(ASSIGN_DESKTOP_SCHEMA_LOCATION);
        }
        
        public static Stream GetDesktopInfoSchema()
        {
            return GetResourceStream(DESKTOP_INFO_SCHEMA_LOCATION);
        }
        
        /// <summary>
        /// This getter and the three session getters below end in Stream and the others do not, but
        /// all of them behave the same way.
        /// </summary>
        public static Stream GetResourceSchemaStream()
        {
            return GetResourceStream(RESOURCES_SCHEMA_LOCATION);
        }

        public static Stream GetSessionParametersSchemaStream()
        {
            return GetResourceStream(SessionParametersSchemaLocation);
        }

        public static Stream GetSessionStateSchemaStream()
        {
            return GetResourceStream(SessionStateSchemaLocation);
        }

        public static Stream GetSessionResultSchemaStream()
        {
            return GetResourceStream(SessionResultSchemaLocation);
        }

        /// <summary>
        /// These names follow the build's default naming for embedded files: the namespace, then
        /// the folder path and file name joined by dots, so Schemas/LaunchData.xsd becomes the
        /// string below. If the file is moved or renamed, its resource name changes and the lookup
        /// returns null at run time instead of failing the build.
        /// </summary>
        public static readonly string LAUNCH_DATA_SCHEMA_LOCATION                   = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Schemas.LaunchData.xsd";
        public static readonly string LAUNCH_PARAMS_SCHEMA_LOCATION                 = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Schemas.LaunchParams.xsd";
        public static readonly string MACHINE_POWER_OFF_SCHEMA_LOCATION             = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Schemas.MachinePowerOff.xsd";
        public static readonly string MACHINE_POWER_OFF_PARAMS_SCHEMA_LOCATION      = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Schemas.MachinePowerOffParams.xsd";
        public static readonly string RESOURCES_SCHEMA_LOCATION                     = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Schemas.Resources.xsd";
        /// <summary>
        /// The session names use PascalCase where the fields above use upper case. They are read
        /// the same way, through the three session getters.
        /// </summary>
        public static readonly string SessionParametersSchemaLocation               = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Schemas.SessionParameters.xsd";
        public static readonly string SessionStateSchemaLocation                    = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Schemas.SessionState.xsd";
        public static readonly string SessionResultSchemaLocation                   = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Schemas.SessionResult.xsd";

        /// <summary>
        /// The assign-desktop and desktop-info schemas are opened by the three getters that use
        /// these fields. Each .xsd has exactly one name string in this class.
        /// </summary>
        public static readonly string ASSIGN_DESKTOP_PARAMS_SCHEMA_LOCATION         = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Schemas.AssignDesktopParams.xsd";
        public static readonly string ASSIGN_DESKTOP_SCHEMA_LOCATION                = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Schemas.AssignDesktop.xsd";
        public static readonly string DESKTOP_INFO_SCHEMA_LOCATION                  = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Schemas.DesktopInfo.xsd";

        /// <summary>
        /// From here on the names point to sample documents under Examples, and no getter wraps
        /// them. Open one by passing its field to GetResourceStream. The folder segment after
        /// Examples matches the name of a schema above; for example, the LaunchParams samples sit
        /// beside LAUNCH_PARAMS_SCHEMA_LOCATION.
        /// </summary>
        public static readonly string LAUNCH_PARAMS_EXAMPLE_MINIMAL                 = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.LaunchParams.MinimalLaunchParams.xml";
        public static readonly string LAUNCH_PARAMS_EXAMPLE_ABSOLUTE                = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.LaunchParams.LaunchParamsAbsolute.xml";
        public static readonly string LAUNCH_PARAMS_EXAMPLE_PERCENTAGE              = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.LaunchParams.LaunchParamsPercentage.xml";
        public static readonly string LAUNCH_PARAMS_EXAMPLE_SEAMLESS                = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.LaunchParams.LaunchParamsSeamless.xml";
        public static readonly string LAUNCH_PARAMS_EXAMPLE_EUEM                    = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.LaunchParams.LaunchParamsEuem.xml";
        /// <summary>
        /// The LaunchData samples are split by the outcome in each field name: failure, failure
        /// with a remedy hint, retry, and several success variants.
        /// </summary>
        public static readonly string LAUNCH_DATA_EXAMPLE_FAIL                      = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.LaunchData.LaunchFailData.xml";
        public static readonly string LAUNCH_DATA_EXAMPLE_FAIL_WITH_REMEDY_HINT     = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.LaunchData.LaunchFailWithRemedyHintData.xml";
        public static readonly string LAUNCH_DATA_EXAMPLE_RETRY                     = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.LaunchData.LaunchRetryData.xml";
        public static readonly string LAUNCH_DATA_EXAMPLE_SUCCESS_ICA               = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.LaunchData.LaunchIcaData.xml";
        public static readonly string LAUNCH_DATA_EXAMPLE_SUCCESS_OTHER             = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.LaunchData.LaunchOtherData.xml";
        public static readonly string LAUNCH_DATA_EXAMPLE_SUCCESS_ICA_WITH_LAUNCH_TICKET = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.LaunchData.LaunchIcaDataWithLaunchTicket.xml";

        /// <summary>
        /// One minimal parameters sample plus a success and an error sample, in the
        /// MachinePowerOffParams and MachinePowerOff folders.
        /// </summary>
        public static readonly string MACHINE_POWER_OFF_PARAMS_EXAMPLE_MINIMAL      = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.MachinePowerOffParams.MinimalParams.xml";
        public static readonly string MACHINE_POWER_OFF_EXAMPLE_SUCCESS             = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.MachinePowerOff.MachinePowerOffSuccess.xml";
        public static readonly string MACHINE_POWER_OFF_EXAMPLE_ERROR               = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.MachinePowerOff.MachinePowerOffError.xml";

        /// <summary>
        /// These follow the same pattern as the power-off samples: a minimal parameters file, then
        /// success and error files in their own folder.
        /// </summary>
        public static readonly string ASSIGN_DESKTOP_PARAMS_EXAMPLE_MINIMAL         = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.AssignDesktopParams.MinimalParams.xml";
        public static readonly string ASSIGN_DESKTOP_EXAMPLE_SUCCESS                = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.AssignDesktop.AssignDesktopSuccess.xml";
        public static readonly string ASSIGN_DESKTOP_EXAMPLE_ERROR                  = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.AssignDesktop.AssignDesktopError.xml";
        
        /// <summary>
        /// There are three DesktopInfo samples, one for each assignment kind named in the field.
        /// </summary>
        public static readonly string DESKTOP_INFO_EXAMPLE_SUCCESS_ASSIGNED             = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.DesktopInfo.DesktopInfoAssigned.xml";
        public static readonly string DESKTOP_INFO_EXAMPLE_SUCCESS_ASSIGN_ON_FIRST_USE  = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.DesktopInfo.DesktopInfoAssignOnFirstUse.xml";
        public static readonly string DESKTOP_INFO_EXAMPLE_SUCCESS_SHARED               = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.DesktopInfo.DesktopInfoShared.xml";

        /// <summary>
        /// RESOURCES_EXAMPLE_SIMPLE and RESOURCE_EXAMPLE_SIMPLE differ by one letter and point to
        /// different files, Resources.xml and Resource.xml, so check which one you mean. All three
        /// sit in the Resources folder.
        /// </summary>
        public static readonly string RESOURCES_EXAMPLE_SIMPLE                      = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.Resources.Resources.xml";
        public static readonly string RESOURCE_EXAMPLE_SIMPLE                       = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.Resources.Resource.xml";
        public static readonly string RESOURCE_DOCUMENT_EXAMPLE_SIMPLE              = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.Resources.ResourceDocument.xml";

        /// <summary>
        /// Session samples add a Valid or Invalid folder segment. A caller can therefore tell from
        /// the resource name alone whether a sample sits under Valid or Invalid.
        /// </summary>
        public static readonly string SessionParametersWithOnlyClientName = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.SessionParameters.Valid.SessionParametersWithOnlyClientName.xml";
        public static readonly string SessionParametersComplete = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.SessionParameters.Valid.CompleteSessionParameters.xml";
        public static readonly string SessionParametersExtended = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.SessionParameters.Valid.ExtendedSessionParameters.xml";

        /// <summary>
        /// These sit under the Invalid folder, and each field name states how its sample departs
        /// from the others, such as a missing client name or an empty ticket value.
        /// </summary>
        public static readonly string SessionParametersWithoutClientName = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.SessionParameters.Invalid.SessionParametersWithoutClientName.xml";
        public static readonly string SessionParametersWithInvalidIncludeActiveSessions = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.SessionParameters.Invalid.SessionParametersWithInvalidIncludeActiveSessions.xml";
        public static readonly string SessionParametersWithInvalidEmptyTicket = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.SessionParameters.Invalid.SessionParametersWithInvalidEmptyTicket.xml";

        /// <summary>
        /// These two SessionState samples sit under Valid. One is named as an empty state and one
        /// as a complete state.
        /// </summary>
        public static readonly string SessionStateEmpty = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.SessionState.Valid.EmptySessionState.xml";
        public static readonly string SessionStateComplete = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.SessionState.Valid.CompleteSessionState.xml";

        /// <summary>
        /// These five SessionState samples sit under Invalid. Each field name says which part is
        /// left out, for example a method without a URL or a session without an id.
        /// </summary>
        public static readonly string SessionStateMethodWithoutUrl = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.SessionState.Invalid.SessionStateMethodWithoutUrl.xml";
        public static readonly string SessionStateSessionWithoutId = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.SessionState.Invalid.SessionStateSessionWithoutId.xml";
        public static readonly string SessionStateSessionWithoutServerType = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.SessionState.Invalid.SessionStateSessionWithoutServerType.xml";
        public static readonly string SessionStateWithoutEnumerationAttribute = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.SessionState.Invalid.SessionStateWithoutEnumerationAttribute.xml";
        public static readonly string SessionStateWithoutInitialApp = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.SessionState.Invalid.SessionStateWithoutInitialApp.xml";

        /// <summary>
        /// SessionResult has a single sample under Valid.
        /// </summary>
        public static readonly string SuccessSessionResult = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.SessionResult.Valid.SuccessSessionResult.xml";

        /// <summary>
        /// The two SessionResult samples under Invalid are named for a status problem: one has an
        /// invalid status and the other has none.
        /// </summary>
        public static readonly string SessionResultWithInvalidStatus = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.SessionResult.Invalid.SessionResultWithInvalidStatus.xml";
        public static readonly string SessionResultWithoutStatus = "Obrotro.DeliveryServices.ResourcesCommon.Schema.Examples.SessionResult.Invalid.SessionResultWithoutStatus.xml";
    }
}
