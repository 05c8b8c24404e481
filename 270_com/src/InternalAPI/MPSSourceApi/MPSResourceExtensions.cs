/*
 * Typed accessors for the MPS attributes of a Resource, each getter and setter pair keyed by one
 * MPSAttributeName constant. Single values go through GetAttributeValue<T> and SetAttributeValue,
 * and multi-valued ones through GetAttributeValues<T> and SetAttributeValues; the type argument
 * fixes what callers receive. Plain bool getters cannot return null, while the int? and bool? ones
 * can. AppendAccessClientType is the one member that adds to an existing value instead of writing
 * a whole value, and it works on the raw List<object> from the resource indexer. Zone ids are the
 * one list read and written as a single value.
 */
using com.obrotro.authentication.tokens;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.types;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace  InternalAPI.MPSSourceApi
{
    [SuppressMessage("ReSharper", "RedundantNameQualifier")]
    public static class MPSResourceExtensions
    {
        /// <summary>
        /// Single-value getters pass the key and a type argument to GetAttributeValue&lt;T&gt;.
        /// Here the type argument is string, and it should match the type the paired setter stores
        /// under the same key.
        /// </summary>
        public static string GetRadeExtraCmdLine(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.RADE_EXTRA_CMD_LINE);
        }

        /// <summary>
        /// Each setter writes under exactly the key its getter reads. If a constant is renamed or
        /// swapped in only one of the pair, the getter looks under a different key and no longer
        /// sees values written here.
        /// </summary>
        public static void SetRadeExtraCmdLine(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.RADE_EXTRA_CMD_LINE, value);
        }

        /// <summary>
        /// The run level is kept as a string, so this accessor neither checks nor converts it; any
        /// meaning is given to it by the code that reads it.
        /// </summary>
        public static string GetRadeRunSaferLevel(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.RADE_RUN_SAFER_LEVEL);
        }

        public static void SetRadeRunSaferLevel(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.RADE_RUN_SAFER_LEVEL, value);
        }

        public static string GetRadeInitialApp(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.RADE_INITIAL_APP);
        }

        public static void SetRadeInitialApp(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.RADE_INITIAL_APP, value);
        }

        public static string GetPublisherName(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.PUBLISHER_NAME);
        }

        public static void SetPublisherName(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.PUBLISHER_NAME, value);
        }

        /// <summary>
        /// Typed as bool rather than bool?, so this getter's result can never be null; callers
        /// cannot use it to detect null, unlike the bool? getters further down.
        /// </summary>
        public static bool GetInitialAppResourceAggregated(this Resource resource)
        {
            return resource.GetAttributeValue<bool>(MPSAttributeName.INITIAL_APP_RESOURCE_AGGREGATED);
        }

        public static void SetInitialAppResourceAggregated(this Resource resource, bool value)
        {
            resource.SetAttributeValue(MPSAttributeName.INITIAL_APP_RESOURCE_AGGREGATED, value);
        }

        /// <summary>
        /// The resource id is a plain string stored under its own key, apart from the aggregated
        /// flag above; setting one does not change the other.
        /// </summary>
        public static string GetInitialAppResourceId(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.INITIAL_APP_RESOURCE_ID);
        }

        public static void SetInitialAppResourceId(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.INITIAL_APP_RESOURCE_ID, value);
        }

        /// <summary>
        /// Multi-valued attributes use GetAttributeValues&lt;T&gt;, which returns an array; here it
        /// is an array of FileType items read from PLAYS_FILE_TYPE.
        /// </summary>
        public static FileType[] GetFileTypes(this Resource resource)
        {
            return resource.GetAttributeValues<FileType>(MPSAttributeName.PLAYS_FILE_TYPE);
        }

        /// <summary>
        /// Unlike the other multi-valued setters, this one takes FileType[] rather than
        /// IEnumerable. A caller holding a List&lt;FileType&gt; must convert it first, for example
        /// with ToArray().
        /// </summary>
        public static void SetFileTypes(this Resource resource, FileType[] values)
        {
            resource.SetAttributeValues(MPSAttributeName.PLAYS_FILE_TYPE, values);
        }

        public static string[] GetPlaysFileExtensions(this Resource resource)
        {
            return resource.GetAttributeValues<string>(MPSAttributeName.PLAYS_FILE_EXTENSION);
        }

        /// <summary>
        /// Accepts any IEnumerable&lt;string&gt;, so a List, an array or a LINQ query all work,
        /// while GetPlaysFileExtensions is declared to return string[] whatever form was passed in.
        /// </summary>
        public static void SetPlaysFileExtensions(this Resource resource, IEnumerable<string> values)
        {
            resource.SetAttributeValues(MPSAttributeName.PLAYS_FILE_EXTENSION, values);
        }

        /// <summary>
        /// MIME types are a separate attribute from file extensions. The two lists are read and
        /// written independently, and nothing here keeps them in step.
        /// </summary>
        public static string[] GetPlaysMimetypes(this Resource resource)
        {
            return resource.GetAttributeValues<string>(MPSAttributeName.PLAYS_MIME_TYPE);
        }

        public static void SetPlaysMimetypes(this Resource resource, IEnumerable<string> values)
        {
            resource.SetAttributeValues(MPSAttributeName.PLAYS_MIME_TYPE, values);
        }

        /// <summary>
        /// The int? type argument lets the result be null, and arithmetic on it is lifted. For
        /// example, when this returns null, GetSequenceNumber() + 1 is also null rather than 1.
        /// </summary>
        public static int? GetSequenceNumber(this Resource resource)
        {
            return resource.GetAttributeValue<int?>(MPSAttributeName.SEQUENCE_NUMBER);
        }

        public static void SetSequenceNumber(this Resource resource, int? value)
        {
            resource.SetAttributeValue(MPSAttributeName.SEQUENCE_NUMBER, value);
        }

        public static string GetServerType(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.SERVER_TYPE);
        }

        public static void SetServerType(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.SERVER_TYPE, value);
        }

        /// <summary>
        /// Returns StreamingLicenseType directly, so converting the stored value to that type is
        /// left to GetAttributeValue&lt;StreamingLicenseType&gt;.
        /// </summary>
        public static StreamingLicenseType GetRadeLicenseType(this Resource resource)
        {
            return resource.GetAttributeValue<StreamingLicenseType>(MPSAttributeName.RADE_LICENSE_TYPE);
        }

        public static void SetRadeLicenseType(this Resource resource, StreamingLicenseType value)
        {
            resource.SetAttributeValue(MPSAttributeName.RADE_LICENSE_TYPE, value);
        }

        /// <summary>
        /// Offline mode is a string rather than a bool or enum. Any text can be stored, and callers
        /// compare the returned text themselves.
        /// </summary>
        public static string GetRadeOfflineMode(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.RADE_OFFLINE_MODE);
        }

        public static void SetRadeOfflineMode(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.RADE_OFFLINE_MODE, value);
        }

        public static bool GetDesktopCanPowerOff(this Resource resource)
        {
            return resource.GetAttributeValue<bool>(MPSAttributeName.DESKTOP_CAN_POWER_OFF);
        }

        public static void SetDesktopCanPowerOff(this Resource resource, bool value)
        {
            resource.SetAttributeValue(MPSAttributeName.DESKTOP_CAN_POWER_OFF, value);
        }

        /// <summary>
        /// The nullable bool leaves three outcomes to check: true, false or null.
        /// HasClientHostedApps, UseConnectionBar and UseRTWIMode all follow this pattern, unlike
        /// the plain bool flags.
        /// </summary>
        public static bool? GetHasClientHostedApps(this Resource resource)
        {
            return resource.GetAttributeValue<bool?>(MPSAttributeName.HAS_CLIENT_HOSTED_APPS);
        }

        public static void SetHasClientHostedApps(this Resource resource, bool? value)
        {
            resource.SetAttributeValue(MPSAttributeName.HAS_CLIENT_HOSTED_APPS, value);
        }

        public static bool? GetUseConnectionBar(this Resource resource)
        {
            return resource.GetAttributeValue<bool?>(MPSAttributeName.USE_CONNECTION_BAR);
        }

        public static void SetUseConnectionBar(this Resource resource, bool? value)
        {
            resource.SetAttributeValue(MPSAttributeName.USE_CONNECTION_BAR, value);
        }

        public static bool? GetUseRTWIMode(this Resource resource)
        {
            return resource.GetAttributeValue<bool?>(MPSAttributeName.USE_RTWIMODE);
        }

        public static void SetUseRTWIMode(this Resource resource, bool? value)
        {
            resource.SetAttributeValue(MPSAttributeName.USE_RTWIMODE, value);
        }

        /// <summary>
        /// Cookies are multi-valued under the COOKIES key. The method names differ from the key
        /// name, so search for the constant when tracing where this attribute is used.
        /// </summary>
        public static ClientCookie[] GetClientCookies(this Resource resource)
        {
            return resource.GetAttributeValues<ClientCookie>(MPSAttributeName.COOKIES);
        }

        public static void SetClientCookies(this Resource resource, IEnumerable<ClientCookie> value)
        {
            resource.SetAttributeValues(MPSAttributeName.COOKIES, value);
        }

        public static ClientType[] GetAccessClientTypes(this Resource resource)
        {
            return resource.GetAttributeValues<ClientType>(MPSAttributeName.ACCESS_CLIENT);
        }

        /// <summary>
        /// Writes the whole sequence through SetAttributeValues, whereas AppendAccessClientType
        /// adds one entry to the list the resource already returns.
        /// </summary>
        public static void SetAccessClientTypes(this Resource resource, IEnumerable<ClientType> value)
        {
            resource.SetAttributeValues(MPSAttributeName.ACCESS_CLIENT, value);
        }

        /// <summary>
        /// Works on the raw List&lt;object&gt; from the resource indexer instead of the typed
        /// helpers. When the indexer returns a list, the value is added to it in place and the list
        /// is not assigned back. Duplicates are not checked: appending A to a returned list [A]
        /// makes it [A, A].
        /// </summary>
        public static void AppendAccessClientType(this Resource resource, ClientType value)
        {
            List<object> attributeValues = resource[MPSAttributeName.ACCESS_CLIENT];

            // A null list means there is nothing to add to. A new one-element list is built and
            // assigned through the indexer, so appending B here yields [B].
            if (attributeValues == null)
            {
                resource[MPSAttributeName.ACCESS_CLIENT] = new List<object> { value };
            }
            else
            {
                attributeValues.Add(value);
            }
        }

        /// <summary>
        /// ColorDepth, AppDisplaySize, AudioQuality and EncryptionLevel each come back already
        /// typed, so callers receive that type rather than a raw object.
        /// </summary>
        public static ColorDepth GetColorDepth(this Resource resource)
        {
            return resource.GetAttributeValue<ColorDepth>(MPSAttributeName.COLOR_DEPTH);
        }

        public static void SetColorDepth(this Resource resource, ColorDepth value)
        {
            resource.SetAttributeValue(MPSAttributeName.COLOR_DEPTH, value);
        }

        /// <summary>
        /// Named DisplaySize here but keyed by APP_DISPLAY_SIZE. Likewise, EncryptionLevel below
        /// uses the ENCRYPTION key, so the method names do not match the constants.
        /// </summary>
        public static AppDisplaySize GetDisplaySize(this Resource resource)
        {
            return resource.GetAttributeValue<AppDisplaySize>(MPSAttributeName.APP_DISPLAY_SIZE);
        }

        public static void SetDisplaySize(this Resource resource, AppDisplaySize value)
        {
            resource.SetAttributeValue(MPSAttributeName.APP_DISPLAY_SIZE, value);
        }

        public static AudioQuality GetAudioQuality(this Resource resource)
        {
            return resource.GetAttributeValue<AudioQuality>(MPSAttributeName.AUDIO_QUALITY);
        }

        public static void SetAudioQuality(this Resource resource, AudioQuality value)
        {
            resource.SetAttributeValue(MPSAttributeName.AUDIO_QUALITY, value);
        }

        public static EncryptionLevel GetEncryptionLevel(this Resource resource)
        {
            return resource.GetAttributeValue<EncryptionLevel>(MPSAttributeName.ENCRYPTION);
        }

        public static void SetEncryptionLevel(this Resource resource, EncryptionLevel value)
        {
            resource.SetAttributeValue(MPSAttributeName.ENCRYPTION, value);
        }

        /// <summary>
        /// SslEnabled, AppIsDesktop, RemoteAccessEnabled, ShowOnDesktop and StartMenuShow are plain
        /// bool accessors, so their getters return a bool value that cannot be null.
        /// </summary>
        public static bool GetSslEnabled(this Resource resource)
        {
            return resource.GetAttributeValue<bool>(MPSAttributeName.SSL_ENABLED);
        }

        public static void SetSslEnabled(this Resource resource, bool value)
        {
            resource.SetAttributeValue(MPSAttributeName.SSL_ENABLED, value);
        }

        public static bool GetAppIsDesktop(this Resource resource)
        {
            return resource.GetAttributeValue<bool>(MPSAttributeName.APP_IS_DESKTOP);
        }

        public static void SetAppIsDesktop(this Resource resource, bool value)
        {
            resource.SetAttributeValue(MPSAttributeName.APP_IS_DESKTOP, value);
        }

        public static void SetSessionResourceType(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.SESSION_RESOURCE_TYPE, value);
        }

        public static string GetSessionResourceType(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.SESSION_RESOURCE_TYPE);
        }

        public static string GetDesktopHostName(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.DESKTOP_HOST_NAME);
        }

        public static void SetDesktopHostName(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.DESKTOP_HOST_NAME, value);
        }

        /// <summary>
        /// The assignment type is returned as DesktopAssignmentType. It sits beside DesktopHostName
        /// and DesktopCanPowerOff but is stored under its own key, and none of these setters touch
        /// the others.
        /// </summary>
        public static DesktopAssignmentType GetDesktopAssignmentType(this Resource resource)
        {
            return resource.GetAttributeValue<DesktopAssignmentType>(MPSAttributeName.DESKTOP_ASSIGNMENT_TYPE);
        }

        public static void SetDesktopAssignmentType(this Resource resource, DesktopAssignmentType value)
        {
            resource.SetAttributeValue(MPSAttributeName.DESKTOP_ASSIGNMENT_TYPE, value);
        }

        /// <summary>
        /// AppLimit, Path, CommandLineArgument and WorkingDirectory all map to VPREFER_ keys, and
        /// the method names drop that prefix. GetPath reads VPREFER_PATH, so look for that constant
        /// when tracing it.
        /// </summary>
        public static bool GetAppLimit(this Resource resource)
        {
            return resource.GetAttributeValue<bool>(MPSAttributeName.VPREFER_APP_LIMIT);
        }

        public static void SetAppLimit(this Resource resource, bool value)
        {
            resource.SetAttributeValue(MPSAttributeName.VPREFER_APP_LIMIT, value);
        }

        public static string GetPath(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.VPREFER_PATH);
        }

        public static void SetPath(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.VPREFER_PATH, value);
        }

        public static string GetCommandLineArgument(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.VPREFER_COMMAND_LINE_ARGUMENT);
        }

        public static void SetCommandLineArgument(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.VPREFER_COMMAND_LINE_ARGUMENT, value);
        }

        public static string GetWorkingDirectory(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.VPREFER_WORKING_DIRECTORY);
        }

        public static void SetWorkingDirectory(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.VPREFER_WORKING_DIRECTORY, value);
        }

        public static bool GetRemoteAccessEnabled(this Resource resource)
        {
            return resource.GetAttributeValue<bool>(MPSAttributeName.REMOTE_ACCESS_ENABLED);
        }

        public static void SetRemoteAccessEnabled(this Resource resource, bool value)
        {
            resource.SetAttributeValue(MPSAttributeName.REMOTE_ACCESS_ENABLED, value);
        }

        /// <summary>
        /// HostId and HostIdType are two separate attributes. Setting the id leaves the type as it
        /// was, and the reverse holds too.
        /// </summary>
        public static string GetHostId(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.HOST_ID);
        }

        public static void SetHostId(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.HOST_ID, value);
        }

        public static string GetHostIdType(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.HOST_ID_TYPE);
        }

        public static void SetHostIdType(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.HOST_ID_TYPE, value);
        }

        public static string GetSessionId(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.SESSION_ID);
        }

        public static void SetSessionId(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.SESSION_ID, value);
        }

        /// <summary>
        /// Session state is stored as any string. The setter does not restrict it to the
        /// MPSSessionState values.
        /// </summary>
        public static string GetSessionState(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.SESSION_STATE);
        }

        public static void SetSessionState(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.SESSION_STATE, value);
        }

        public static bool GetShowOnDesktop(this Resource resource)
        {
            return resource.GetAttributeValue<bool>(MPSAttributeName.SHOW_ON_DESKTOP);
        }

        public static void SetShowOnDesktop(this Resource resource, bool value)
        {
            resource.SetAttributeValue(MPSAttributeName.SHOW_ON_DESKTOP, value);
        }

        public static bool GetStartMenuShow(this Resource resource)
        {
            return resource.GetAttributeValue<bool>(MPSAttributeName.START_MENU_SHOW);
        }

        public static void SetStartMenuShow(this Resource resource, bool value)
        {
            resource.SetAttributeValue(MPSAttributeName.START_MENU_SHOW, value);
        }

        /// <summary>
        /// The setter stores whatever string it is given. Nothing here checks the value against the
        /// allowed Start Menu root values.
        /// </summary>
        public static string GetStartMenuRoot(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.START_MENU_ROOT);
        }

        public static void SetStartMenuRoot(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.START_MENU_ROOT, value);
        }

        public static string GetStartMenuPath(this Resource resource)
        {
            return resource.GetAttributeValue<string>(MPSAttributeName.START_MENU_PATH);
        }

        public static void SetStartMenuPath(this Resource resource, string value)
        {
            resource.SetAttributeValue(MPSAttributeName.START_MENU_PATH, value);
        }

        /// <summary>
        /// Zone ids are read as one attribute value of type List&lt;string&gt; through
        /// GetAttributeValue. This differs from the file-type, extension, MIME-type, cookie and
        /// access-client attributes, which use GetAttributeValues. Reader and writer must both keep
        /// to this single-value form.
        /// </summary>
        public static List<string> GetZoneIds(this Resource resource)
        {
            return resource.GetAttributeValue<List<string>>(MPSAttributeName.APP_ZONE_IDS);
        }
        
        /// <summary>
        /// Hands the list to SetAttributeValue as a single value, matching the single-value read in
        /// GetZoneIds.
        /// </summary>
        public static void SetZoneIds(this Resource resource, List<string> value)
        {
            resource.SetAttributeValue(MPSAttributeName.APP_ZONE_IDS, value);
        }
    }
}
