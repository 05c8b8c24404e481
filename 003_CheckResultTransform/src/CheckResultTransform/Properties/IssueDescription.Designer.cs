namespace CheckResultTransform.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class IssueDescription {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal IssueDescription() {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CheckResultTransform.Properties.IssueDescription", typeof(IssueDescription).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string obrotro__ddc__certificate__certificate_not_trusted {
            get {
                return ResourceManager.GetString("obrotro__ddc__certificate__certificate_not_trusted", resourceCulture);
            }
        }
        
        internal static string obrotro__ddc__configuration__no_license_server_is_registered {
            get {
                return ResourceManager.GetString("obrotro__ddc__configuration__no_license_server_is_registered", resourceCulture);
            }
        }
        
        internal static string obrotro__ddc__database__log_space_high_consumption {
            get {
                return ResourceManager.GetString("obrotro__ddc__database__log_space_high_consumption", resourceCulture);
            }
        }
        
        internal static string obrotro__ddc__database__mirroring_disabled {
            get {
                return ResourceManager.GetString("obrotro__ddc__database__mirroring_disabled", resourceCulture);
            }
        }
        
        internal static string obrotro__ddc__database__mirroring_incorrect_config {
            get {
                return ResourceManager.GetString("obrotro__ddc__database__mirroring_incorrect_config", resourceCulture);
            }
        }
        
        internal static string obrotro__ddc__database__recovery_mode_simple_unset {
            get {
                return ResourceManager.GetString("obrotro__ddc__database__recovery_mode_simple_unset", resourceCulture);
            }
        }
        
        internal static string obrotro__ddc__grace_period__client_lost_communication {
            get {
                return ResourceManager.GetString("obrotro__ddc__grace_period__client_lost_communication", resourceCulture);
            }
        }
        
        internal static string obrotro__ddc__installation__different_version {
            get {
                return ResourceManager.GetString("obrotro__ddc__installation__different_version", resourceCulture);
            }
        }
        
        internal static string obrotro__ddc__installation__single_ddc {
            get {
                return ResourceManager.GetString("obrotro__ddc__installation__single_ddc", resourceCulture);
            }
        }
        
        internal static string obrotro__ddc__installation__unreachable {
            get {
                return ResourceManager.GetString("obrotro__ddc__installation__unreachable", resourceCulture);
            }
        }
        
        internal static string obrotro__ddc__network__communication_port_unavailable {
            get {
                return ResourceManager.GetString("obrotro__ddc__network__communication_port_unavailable", resourceCulture);
            }
        }
        
        internal static string obrotro__ddc__network__license_server_unavailable {
            get {
                return ResourceManager.GetString("obrotro__ddc__network__license_server_unavailable", resourceCulture);
            }
        }
        
        internal static string obrotro__ddc__sadate__license_sadate_expired {
            get {
                return ResourceManager.GetString("obrotro__ddc__sadate__license_sadate_expired", resourceCulture);
            }
        }
        
        internal static string obrotro__ddc__service__not_running_under_local_service_account {
            get {
                return ResourceManager.GetString("obrotro__ddc__service__not_running_under_local_service_account", resourceCulture);
            }
        }
        
        internal static string obrotro__license_server__daemon__vendor_daemon_stopped {
            get {
                return ResourceManager.GetString("obrotro__license_server__daemon__vendor_daemon_stopped", resourceCulture);
            }
        }
        
        internal static string obrotro__license_server__file__proper_operation_file_not_available {
            get {
                return ResourceManager.GetString("obrotro__license_server__file__proper_operation_file_not_available", resourceCulture);
            }
        }
        
        internal static string obrotro__license_server__firewall__no_remote_access {
            get {
                return ResourceManager.GetString("obrotro__license_server__firewall__no_remote_access", resourceCulture);
            }
        }
        
        internal static string obrotro__license_server__service__invalid_status {
            get {
                return ResourceManager.GetString("obrotro__license_server__service__invalid_status", resourceCulture);
            }
        }
        
        internal static string obrotro__license_server__time__clock_desynchronized {
            get {
                return ResourceManager.GetString("obrotro__license_server__time__clock_desynchronized", resourceCulture);
            }
        }
        
        internal static string obrotro__license_server__version__new_version_available {
            get {
                return ResourceManager.GetString("obrotro__license_server__version__new_version_available", resourceCulture);
            }
        }
        
        internal static string obrotro__site__active_directory__machine_sid_missing {
            get {
                return ResourceManager.GetString("obrotro__site__active_directory__machine_sid_missing", resourceCulture);
            }
        }
        
        internal static string obrotro__site__active_directory__user_sids_missing {
            get {
                return ResourceManager.GetString("obrotro__site__active_directory__user_sids_missing", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__account_identity_error {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__account_identity_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__account_sid_unusable {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__account_sid_unusable", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__ad_failed {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__ad_failed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__admin_disabled {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__admin_disabled", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__admin_missing {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__admin_missing", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__admin_missing_from_domain_user_group {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__admin_missing_from_domain_user_group", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__broken_database_connection {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__broken_database_connection", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__cannot_connect_configuration_logging_service {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__cannot_connect_configuration_logging_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__cannot_connect_configuration_service {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__cannot_connect_configuration_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__cannot_connect_delegated_administration_service {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__cannot_connect_delegated_administration_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__cannot_reach_database {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__cannot_reach_database", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__cannot_reach_site {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__cannot_reach_site", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__database_not_configured {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__database_not_configured", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__database_object_changed {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__database_object_changed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__database_object_removed {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__database_object_removed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__database_updates_are_not_present_in_database {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__database_updates_are_not_present_in_database", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__drive_information_error {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__drive_information_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__extra_database_object {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__extra_database_object", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__extra_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__extra_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__file_name_not_valid {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__file_name_not_valid", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__identity_database_error_occurred {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__identity_database_error_occurred", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__identity_error_for_vm {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__identity_error_for_vm", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__identity_in_use_by_vm {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__identity_in_use_by_vm", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__identity_not_found {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__identity_not_found", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__identity_not_found_for_vm {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__identity_not_found_for_vm", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__identity_not_in_ad {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__identity_not_in_ad", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__identity_pool_locked {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__identity_pool_locked", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__identity_pool_not_found {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__identity_pool_not_found", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__identity_sid_in_use {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__identity_sid_in_use", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__identity_tainted {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__identity_tainted", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__identity_tainted_for_vm {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__identity_tainted_for_vm", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__identity_unavailable {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__identity_unavailable", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__incomplete_configuration {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__incomplete_configuration", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__inconsistent_role_config_file {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__inconsistent_role_config_file", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__incorrect_database_version {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__incorrect_database_version", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__incorrect_firewall_configuration {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__incorrect_firewall_configuration", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__incorrect_object_identifier {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__incorrect_object_identifier", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__invalid_ou {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__invalid_ou", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__log_file_access_error {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__log_file_access_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__logtocdf_key_is_missing {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__logtocdf_key_is_missing", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__logtocdf_key_is_not_enabled {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__logtocdf_key_is_not_enabled", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__low_disk_space {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__low_disk_space", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__mismatched_configuration_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__mismatched_configuration_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__mismatched_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__mismatched_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__missing_configuration_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__missing_configuration_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__missing_reference_schema {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__missing_reference_schema", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__naming_scheme_absent {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__naming_scheme_absent", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__naming_scheme_failed {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__naming_scheme_failed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__next_name_exists {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__next_name_exists", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__next_name_in_use {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__next_name_in_use", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__null_database_connection_string {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__null_database_connection_string", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__null_object {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__null_object", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__peer_connection_fail {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__peer_connection_fail", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__pool_databse_error_occurred {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__pool_databse_error_occurred", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__read_admin_error {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__read_admin_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__read_role_error {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__read_role_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__unexpected_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__unexpected_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__unknown_registration_state {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__unknown_registration_state", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__unregistered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__unregistered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__unsupported_custom_role_found {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__unsupported_custom_role_found", resourceCulture);
            }
        }
        
        internal static string obrotro__site__ad_identity_service__url_not_reserved {
            get {
                return ResourceManager.GetString("obrotro__site__ad_identity_service__url_not_reserved", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__broken_database_connection {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__broken_database_connection", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__cannot_connect_configuration_logging_service {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__cannot_connect_configuration_logging_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__cannot_connect_configuration_service {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__cannot_connect_configuration_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__cannot_connect_delegated_administration_service {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__cannot_connect_delegated_administration_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__cannot_reach_database {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__cannot_reach_database", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__cannot_reach_site {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__cannot_reach_site", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__database_not_configured {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__database_not_configured", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__database_object_changed {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__database_object_changed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__database_object_removed {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__database_object_removed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__database_updates_are_not_present_in_database {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__database_updates_are_not_present_in_database", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__drive_information_error {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__drive_information_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__extra_database_object {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__extra_database_object", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__extra_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__extra_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__file_name_not_valid {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__file_name_not_valid", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__incomplete_configuration {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__incomplete_configuration", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__incorrect_database_version {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__incorrect_database_version", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__incorrect_firewall_configuration {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__incorrect_firewall_configuration", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__log_file_access_error {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__log_file_access_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__logtocdf_key_is_missing {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__logtocdf_key_is_missing", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__logtocdf_key_is_not_enabled {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__logtocdf_key_is_not_enabled", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__low_disk_space {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__low_disk_space", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__mismatched_configuration_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__mismatched_configuration_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__mismatched_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__mismatched_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__missing_configuration_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__missing_configuration_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__missing_reference_schema {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__missing_reference_schema", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__null_database_connection_string {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__null_database_connection_string", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__unexpected_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__unexpected_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__unknown_registration_state {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__unknown_registration_state", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__unregistered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__unregistered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__analytics_service__url_not_reserved {
            get {
                return ResourceManager.GetString("obrotro__site__analytics_service__url_not_reserved", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__broken_database_connection {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__broken_database_connection", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__cannot_connect_configuration_logging_service {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__cannot_connect_configuration_logging_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__cannot_connect_configuration_service {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__cannot_connect_configuration_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__cannot_connect_delegated_administration_service {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__cannot_connect_delegated_administration_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__cannot_reach_database {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__cannot_reach_database", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__cannot_reach_site {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__cannot_reach_site", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__database_not_configured {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__database_not_configured", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__database_object_changed {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__database_object_changed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__database_object_removed {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__database_object_removed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__database_updates__are_not_present_in_database {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__database_updates__are_not_present_in_database", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__drive_information_error {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__drive_information_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__extra_database_object {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__extra_database_object", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__extra_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__extra_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__file_name_not_valid {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__file_name_not_valid", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__incomplete_configuration {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__incomplete_configuration", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__incorrect_database_version {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__incorrect_database_version", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__incorrect_firewall_configuration {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__incorrect_firewall_configuration", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__log_file_access_error {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__log_file_access_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__logtocdf_key_is_missing {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__logtocdf_key_is_missing", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__logtocdf_key_is_not_enabled {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__logtocdf_key_is_not_enabled", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__low_disk_space {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__low_disk_space", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__mismatched_configuration_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__mismatched_configuration_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__mismatched_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__mismatched_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__missing_configuration_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__missing_configuration_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__missing_reference_schema {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__missing_reference_schema", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__null_database_connection_string {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__null_database_connection_string", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__peer_connection_fail {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__peer_connection_fail", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__unexpected_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__unexpected_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__unknown_registration_state {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__unknown_registration_state", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__unregistered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__unregistered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__app_library_service__url_not_reserved {
            get {
                return ResourceManager.GetString("obrotro__site__app_library_service__url_not_reserved", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__broken_database_connection {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__broken_database_connection", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__cannot_connect_configuration_logging_service {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__cannot_connect_configuration_logging_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__cannot_connect_configuration_service {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__cannot_connect_configuration_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__cannot_connect_delegated_administration_service {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__cannot_connect_delegated_administration_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__cannot_reach_database {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__cannot_reach_database", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__cannot_reach_site {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__cannot_reach_site", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__database_not_configured {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__database_not_configured", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__database_object_changed {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__database_object_changed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__database_object_removed {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__database_object_removed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__database_updates_are_not_present_in_database {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__database_updates_are_not_present_in_database", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__drive_information_error {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__drive_information_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__extra_database_object {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__extra_database_object", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__extra_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__extra_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__file_name_not_valid {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__file_name_not_valid", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__incomplete_configuration {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__incomplete_configuration", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__incorrect_database_version {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__incorrect_database_version", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__incorrect_firewall_configuration {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__incorrect_firewall_configuration", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__log_file_access_error {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__log_file_access_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__logtocdf_key_is_missing {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__logtocdf_key_is_missing", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__logtocdf_key_is_not_enabled {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__logtocdf_key_is_not_enabled", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__low_disk_space {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__low_disk_space", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__mismatched_configuration_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__mismatched_configuration_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__mismatched_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__mismatched_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__missing_configuration_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__missing_configuration_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__missing_reference_schema {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__missing_reference_schema", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__monitor_service_cannot_connect {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__monitor_service_cannot_connect", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__null_database_connection_string {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__null_database_connection_string", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__peer_connection_fail {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__peer_connection_fail", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__undefined_feature {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__undefined_feature", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__unexpected_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__unexpected_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__unknown_registration_state {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__unknown_registration_state", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__unregistered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__unregistered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__broker_service__url_not_reserved {
            get {
                return ResourceManager.GetString("obrotro__site__broker_service__url_not_reserved", resourceCulture);
            }
        }
        
        internal static string obrotro__site__config__invalid_locale_for_configuration_logging {
            get {
                return ResourceManager.GetString("obrotro__site__config__invalid_locale_for_configuration_logging", resourceCulture);
            }
        }
        
        internal static string obrotro__site__config__license_server_address_mismatch {
            get {
                return ResourceManager.GetString("obrotro__site__config__license_server_address_mismatch", resourceCulture);
            }
        }
        
        internal static string obrotro__site__config__no_logging_database_connect_while_enabled {
            get {
                return ResourceManager.GetString("obrotro__site__config__no_logging_database_connect_while_enabled", resourceCulture);
            }
        }
        
        internal static string obrotro__site__config__no_logging_database_connect_while_mandatory_enabled {
            get {
                return ResourceManager.GetString("obrotro__site__config__no_logging_database_connect_while_mandatory_enabled", resourceCulture);
            }
        }
        
        internal static string obrotro__site__config__no_logging_database_connection {
            get {
                return ResourceManager.GetString("obrotro__site__config__no_logging_database_connection", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_admininistration_service__cannot_connect_delegated_administration_service {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_admininistration_service__cannot_connect_delegated_administration_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__broken_database_connection {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__broken_database_connection", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__cannot_connect_configuration_service {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__cannot_connect_configuration_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__cannot_reach_database {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__cannot_reach_database", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__cannot_reach_site {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__cannot_reach_site", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__database_not_configured {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__database_not_configured", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__database_object_changed {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__database_object_changed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__database_object_removed {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__database_object_removed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__database_updates_are_not_present_in_database {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__database_updates_are_not_present_in_database", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__drive_information_error {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__drive_information_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__extra_database_object {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__extra_database_object", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__extra_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__extra_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__file_name_not_valid {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__file_name_not_valid", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__incomplete_configuration {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__incomplete_configuration", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__incorrect_database_version {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__incorrect_database_version", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__incorrect_firewall_configuration {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__incorrect_firewall_configuration", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__log_file_access_error {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__log_file_access_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__logtocdf_key_is_missing {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__logtocdf_key_is_missing", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__logtocdf_key_is_not_enabled {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__logtocdf_key_is_not_enabled", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__low_disk_space {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__low_disk_space", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__mismatched_configuration_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__mismatched_configuration_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__mismatched_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__mismatched_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__missing_configuration_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__missing_configuration_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__missing_reference_schema {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__missing_reference_schema", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__not_supported {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__not_supported", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__null_database_connection_string {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__null_database_connection_string", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__state_unknown {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__state_unknown", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__unexpected_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__unexpected_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__unknown_registration_state {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__unknown_registration_state", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__unregistered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__unregistered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_logging_service__url_not_reserved {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_logging_service__url_not_reserved", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__broken_database_connection {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__broken_database_connection", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__cannot_connect_configuration_logging_service {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__cannot_connect_configuration_logging_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__cannot_connect_delegated_administration_service {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__cannot_connect_delegated_administration_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__cannot_reach_database {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__cannot_reach_database", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__cannot_reach_site {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__cannot_reach_site", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__database_not_configured {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__database_not_configured", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__database_object_changed {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__database_object_changed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__database_object_removed {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__database_object_removed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__database_updates_are_not_present_in_database {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__database_updates_are_not_present_in_database", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__drive_information_error {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__drive_information_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__extra_database_object {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__extra_database_object", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__extra_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__extra_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__file_name_not_valid {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__file_name_not_valid", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__incomplete_configuration {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__incomplete_configuration", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__incorrect_database_version {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__incorrect_database_version", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__incorrect_firewall_configuration {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__incorrect_firewall_configuration", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__log_file_access_error {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__log_file_access_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__logtocdf_key_is_missing {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__logtocdf_key_is_missing", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__logtocdf_key_is_not_enabled {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__logtocdf_key_is_not_enabled", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__low_disk_space {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__low_disk_space", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__mismatched_configuration_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__mismatched_configuration_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__mismatched_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__mismatched_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__missing_configuration_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__missing_configuration_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__missing_reference_schema {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__missing_reference_schema", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__null_database_connection_string {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__null_database_connection_string", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__site_object_not_found {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__site_object_not_found", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__unexpected_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__unexpected_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__unknown_registration_state {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__unknown_registration_state", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__unregistered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__unregistered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__configuration_service__url_not_reserved {
            get {
                return ResourceManager.GetString("obrotro__site__configuration_service__url_not_reserved", resourceCulture);
            }
        }
        
        internal static string obrotro__site__database__invalid_state {
            get {
                return ResourceManager.GetString("obrotro__site__database__invalid_state", resourceCulture);
            }
        }
        
        internal static string obrotro__site__database__no_backup {
            get {
                return ResourceManager.GetString("obrotro__site__database__no_backup", resourceCulture);
            }
        }
        
        internal static string obrotro__site__database__read_committed_snapshot_disabled {
            get {
                return ResourceManager.GetString("obrotro__site__database__read_committed_snapshot_disabled", resourceCulture);
            }
        }
        
        internal static string obrotro__site__database__unsupported_sql_server_version {
            get {
                return ResourceManager.GetString("obrotro__site__database__unsupported_sql_server_version", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_admininistration_service__cannot_connect_configuration_logging_service {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_admininistration_service__cannot_connect_configuration_logging_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_admininistration_service__cannot_connect_configuration_service {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_admininistration_service__cannot_connect_configuration_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__broken_database_connection {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__broken_database_connection", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__cannot_reach_database {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__cannot_reach_database", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__cannot_reach_site {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__cannot_reach_site", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__database_not_configured {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__database_not_configured", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__database_object_changed {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__database_object_changed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__database_object_removed {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__database_object_removed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__database_updates_are_not_present_in_database {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__database_updates_are_not_present_in_database", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__drive_information_error {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__drive_information_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__extra_database_object {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__extra_database_object", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__extra_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__extra_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__file_name_not_valid {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__file_name_not_valid", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__incomplete_configuration {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__incomplete_configuration", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__incorrect_database_version {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__incorrect_database_version", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__incorrect_firewall_configuration {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__incorrect_firewall_configuration", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__log_file_access_error {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__log_file_access_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__logtocdf_key_is_missing {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__logtocdf_key_is_missing", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__logtocdf_key_is_not_enabled {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__logtocdf_key_is_not_enabled", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__low_disk_space {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__low_disk_space", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__mismatched_configuration_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__mismatched_configuration_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__mismatched_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__mismatched_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__missing_configuration_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__missing_configuration_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__missing_reference_schema {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__missing_reference_schema", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__null_database_connection_string {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__null_database_connection_string", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__undefined_feature {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__undefined_feature", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__unexpected_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__unexpected_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__unknown_registration_state {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__unknown_registration_state", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__unregistered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__unregistered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__delegated_administration_service__url_not_reserved {
            get {
                return ResourceManager.GetString("obrotro__site__delegated_administration_service__url_not_reserved", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__broken_database_connection {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__broken_database_connection", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__cannot_connect_configuration_logging_service {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__cannot_connect_configuration_logging_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__cannot_connect_configuration_service {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__cannot_connect_configuration_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__cannot_connect_delegated_administration_service {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__cannot_connect_delegated_administration_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__cannot_reach_database {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__cannot_reach_database", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__cannot_reach_site {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__cannot_reach_site", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__database_not_configured {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__database_not_configured", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__database_object_changed {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__database_object_changed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__database_object_removed {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__database_object_removed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__database_updates_are_not_present_in_database {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__database_updates_are_not_present_in_database", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__drive_information_error {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__drive_information_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__extra_database_object {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__extra_database_object", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__extra_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__extra_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__file_name_not_valid {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__file_name_not_valid", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__incomplete_configuration {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__incomplete_configuration", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__incorrect_database_version {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__incorrect_database_version", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__incorrect_firewall_configuration {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__incorrect_firewall_configuration", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__log_file_access_error {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__log_file_access_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__logtocdf_key_is_missing {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__logtocdf_key_is_missing", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__logtocdf_key_is_not_enabled {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__logtocdf_key_is_not_enabled", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__low_disk_space {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__low_disk_space", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__mismatched_configuration_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__mismatched_configuration_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__mismatched_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__mismatched_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__missing_configuration_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__missing_configuration_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__missing_reference_schema {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__missing_reference_schema", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__null_database_connection_string {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__null_database_connection_string", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__unexpected_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__unexpected_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__unknown_registration_state {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__unknown_registration_state", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__unregistered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__unregistered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__environment_test_service__url_not_reserved {
            get {
                return ResourceManager.GetString("obrotro__site__environment_test_service__url_not_reserved", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__broken_database_connection {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__broken_database_connection", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__cannot_connect_configuration_logging_service {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__cannot_connect_configuration_logging_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__cannot_connect_configuration_service {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__cannot_connect_configuration_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__cannot_connect_delegated_administration_service {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__cannot_connect_delegated_administration_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__cannot_reach_database {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__cannot_reach_database", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__cannot_reach_site {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__cannot_reach_site", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__database_not_configured {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__database_not_configured", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__database_updates_are_not_present_in_database {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__database_updates_are_not_present_in_database", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__drive_information_error {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__drive_information_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__extra_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__extra_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__file_name_not_valid {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__file_name_not_valid", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__incomplete_configuration {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__incomplete_configuration", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__incorrect_database_version {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__incorrect_database_version", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__incorrect_firewall_configuration {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__incorrect_firewall_configuration", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__log_file_access_error {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__log_file_access_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__logtocdf_key_is_missing {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__logtocdf_key_is_missing", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__logtocdf_key_is_not_enabled {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__logtocdf_key_is_not_enabled", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__low_disk_space {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__low_disk_space", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__mismatched_configuration_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__mismatched_configuration_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__mismatched_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__mismatched_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__missing_configuration_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__missing_configuration_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__null_database_connection_string {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__null_database_connection_string", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__unexpected_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__unexpected_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__unknown_registration_state {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__unknown_registration_state", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__unregistered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__unregistered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_availability_service__url_not_reserved {
            get {
                return ResourceManager.GetString("obrotro__site__host_availability_service__url_not_reserved", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_service__database_object_changed {
            get {
                return ResourceManager.GetString("obrotro__site__host_service__database_object_changed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_service__database_object_removed {
            get {
                return ResourceManager.GetString("obrotro__site__host_service__database_object_removed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_service__extra_database_object {
            get {
                return ResourceManager.GetString("obrotro__site__host_service__extra_database_object", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_service__hypervisor_connection_could_not_be_established {
            get {
                return ResourceManager.GetString("obrotro__site__host_service__hypervisor_connection_could_not_be_established", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_service__hypervisor_connection_could_not_be_resolved {
            get {
                return ResourceManager.GetString("obrotro__site__host_service__hypervisor_connection_could_not_be_resolved", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_service__hypervisor_connection_in_maintenance_mode {
            get {
                return ResourceManager.GetString("obrotro__site__host_service__hypervisor_connection_in_maintenance_mode", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_service__hypervisor_not_applicable {
            get {
                return ResourceManager.GetString("obrotro__site__host_service__hypervisor_not_applicable", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_service__hypervisor_plugin_not_support {
            get {
                return ResourceManager.GetString("obrotro__site__host_service__hypervisor_plugin_not_support", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_service__invalid_host_connection_identifier {
            get {
                return ResourceManager.GetString("obrotro__site__host_service__invalid_host_connection_identifier", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_service__missing_reference_schema {
            get {
                return ResourceManager.GetString("obrotro__site__host_service__missing_reference_schema", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_service__null_object {
            get {
                return ResourceManager.GetString("obrotro__site__host_service__null_object", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_service__object_not_found {
            get {
                return ResourceManager.GetString("obrotro__site__host_service__object_not_found", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_service__peer_connection_fail {
            get {
                return ResourceManager.GetString("obrotro__site__host_service__peer_connection_fail", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_service__scvmm_console_not_installed {
            get {
                return ResourceManager.GetString("obrotro__site__host_service__scvmm_console_not_installed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_service__unexpected_error {
            get {
                return ResourceManager.GetString("obrotro__site__host_service__unexpected_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__host_service__vm_not_found {
            get {
                return ResourceManager.GetString("obrotro__site__host_service__vm_not_found", resourceCulture);
            }
        }
        
        internal static string obrotro__site__hypervisor__connection_timeout {
            get {
                return ResourceManager.GetString("obrotro__site__hypervisor__connection_timeout", resourceCulture);
            }
        }
        
        internal static string obrotro__site__hypervisor__insufficent_credential {
            get {
                return ResourceManager.GetString("obrotro__site__hypervisor__insufficent_credential", resourceCulture);
            }
        }
        
        internal static string obrotro__site__hypervisor__invalid_credential {
            get {
                return ResourceManager.GetString("obrotro__site__hypervisor__invalid_credential", resourceCulture);
            }
        }
        
        internal static string obrotro__site__hypervisor__invalid_vmware_vcenter_endpoint {
            get {
                return ResourceManager.GetString("obrotro__site__hypervisor__invalid_vmware_vcenter_endpoint", resourceCulture);
            }
        }
        
        internal static string obrotro__site__hypervisor__name_solution_failure {
            get {
                return ResourceManager.GetString("obrotro__site__hypervisor__name_solution_failure", resourceCulture);
            }
        }
        
        internal static string obrotro__site__hypervisor__unexpected_plugin_result {
            get {
                return ResourceManager.GetString("obrotro__site__hypervisor__unexpected_plugin_result", resourceCulture);
            }
        }
        
        internal static string obrotro__site__hypervisor__vm_cannot_contact {
            get {
                return ResourceManager.GetString("obrotro__site__hypervisor__vm_cannot_contact", resourceCulture);
            }
        }
        
        internal static string obrotro__site__hypervisor__vm_disk_not_found {
            get {
                return ResourceManager.GetString("obrotro__site__hypervisor__vm_disk_not_found", resourceCulture);
            }
        }
        
        internal static string obrotro__site__hypervisor__vm_linked_incorrect_base_disk {
            get {
                return ResourceManager.GetString("obrotro__site__hypervisor__vm_linked_incorrect_base_disk", resourceCulture);
            }
        }
        
        internal static string obrotro__site__hypervisor__vm_linked_incorrect_disk {
            get {
                return ResourceManager.GetString("obrotro__site__hypervisor__vm_linked_incorrect_disk", resourceCulture);
            }
        }
        
        internal static string obrotro__site__hypervisor__vmware_vcenter_https_required {
            get {
                return ResourceManager.GetString("obrotro__site__hypervisor__vmware_vcenter_https_required", resourceCulture);
            }
        }
        
        internal static string obrotro__site__hypervisor__vmware_vcenter_ssl_failure {
            get {
                return ResourceManager.GetString("obrotro__site__hypervisor__vmware_vcenter_ssl_failure", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__broken_database_connection {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__broken_database_connection", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__cannot_connect_configuration_logging_service {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__cannot_connect_configuration_logging_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__cannot_connect_configuration_service {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__cannot_connect_configuration_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__cannot_connect_delegated_administration_service {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__cannot_connect_delegated_administration_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__cannot_contact_ad_identity_service {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__cannot_contact_ad_identity_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__cannot_reach_database {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__cannot_reach_database", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__cannot_reach_site {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__cannot_reach_site", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__database_not_configured {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__database_not_configured", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__database_object_changed {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__database_object_changed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__database_object_removed {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__database_object_removed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__database_updates_are_not_present_in_database {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__database_updates_are_not_present_in_database", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__drive_information_error {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__drive_information_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__extra_database_object {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__extra_database_object", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__extra_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__extra_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__file_name_not_valid {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__file_name_not_valid", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__identify_pool_not_found {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__identify_pool_not_found", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__identity_database_error {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__identity_database_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__identity_not_found {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__identity_not_found", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__identity_pool_error {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__identity_pool_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__incomplete_configuration {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__incomplete_configuration", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__incorrect_database_version {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__incorrect_database_version", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__incorrect_firewall_configuration {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__incorrect_firewall_configuration", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__incorrect_object_identifier {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__incorrect_object_identifier", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__invalid_security_group_for_scheme {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__invalid_security_group_for_scheme", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__invalid_security_group_for_vm {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__invalid_security_group_for_vm", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__invalid_service_offering_for_scheme {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__invalid_service_offering_for_scheme", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__log_file_access_error {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__log_file_access_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__logtocdf_key_is_missing {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__logtocdf_key_is_missing", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__logtocdf_key_is_not_enabled {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__logtocdf_key_is_not_enabled", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__low_disk_space {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__low_disk_space", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__machine_not_found {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__machine_not_found", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__mismatched_configuration_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__mismatched_configuration_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__mismatched_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__mismatched_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__missing_configuration_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__missing_configuration_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__missing_reference_schema {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__missing_reference_schema", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__null_database_connection_string {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__null_database_connection_string", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__object_scheme_locked {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__object_scheme_locked", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__object_scheme_not_found {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__object_scheme_not_found", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__pvd_storage_not_found {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__pvd_storage_not_found", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__scheme_database_error {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__scheme_database_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__scheme_error {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__scheme_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__scheme_hosting_unit_error {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__scheme_hosting_unit_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__scheme_hosting_unit_not_found {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__scheme_hosting_unit_not_found", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__scheme_invalid_network_map {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__scheme_invalid_network_map", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__storage_not_found_for_provisioning_scheme {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__storage_not_found_for_provisioning_scheme", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__temporary_storage_not_found {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__temporary_storage_not_found", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__test_no_target {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__test_no_target", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__unexpected_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__unexpected_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__unknown_registration_state {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__unknown_registration_state", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__unregistered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__unregistered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__url_not_reserved {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__url_not_reserved", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__vm_database_error {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__vm_database_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__vm_hosting_unit_error {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__vm_hosting_unit_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__mcs__vm_invalid_network_map {
            get {
                return ResourceManager.GetString("obrotro__site__mcs__vm_invalid_network_map", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__broken_database_connection {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__broken_database_connection", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__cannot_connect_configuration_logging_service {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__cannot_connect_configuration_logging_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__cannot_connect_configuration_service {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__cannot_connect_configuration_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__cannot_connect_delegated_administration_service {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__cannot_connect_delegated_administration_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__cannot_reach_database {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__cannot_reach_database", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__cannot_reach_site {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__cannot_reach_site", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__consolidation_setting_misconfigured {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__consolidation_setting_misconfigured", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__consolidation_setting_mismatch_default_value {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__consolidation_setting_mismatch_default_value", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__data_collection_not_started {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__data_collection_not_started", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__database_access_denied {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__database_access_denied", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__database_not_configured {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__database_not_configured", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__database_object_changed {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__database_object_changed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__database_object_removed {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__database_object_removed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__database_updates_are_not_present_in_database {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__database_updates_are_not_present_in_database", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__drive_information_error {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__drive_information_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__environment_test_error {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__environment_test_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__extra_database_object {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__extra_database_object", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__extra_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__extra_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__file_name_not_valid {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__file_name_not_valid", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__grooming_setting_misconfigured {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__grooming_setting_misconfigured", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__grooming_setting_mismatch_default_value {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__grooming_setting_mismatch_default_value", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__incomplete_configuration {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__incomplete_configuration", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__incorrect_database_version {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__incorrect_database_version", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__incorrect_firewall_configuration {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__incorrect_firewall_configuration", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__invalid_worker {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__invalid_worker", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__log_file_access_error {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__log_file_access_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__logtocdf_key_is_missing {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__logtocdf_key_is_missing", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__logtocdf_key_is_not_enabled {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__logtocdf_key_is_not_enabled", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__low_disk_space {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__low_disk_space", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__mismatched_configuration_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__mismatched_configuration_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__mismatched_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__mismatched_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__missing_configuration_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__missing_configuration_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__missing_reference_schema {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__missing_reference_schema", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__null_database_connection_string {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__null_database_connection_string", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__odata_api_not_started {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__odata_api_not_started", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__peer_connection_fail {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__peer_connection_fail", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__reaping_setting_dismatch_default_value {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__reaping_setting_dismatch_default_value", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__reaping_setting_misconfigured {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__reaping_setting_misconfigured", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__unexpected_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__unexpected_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__unknown_registration_state {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__unknown_registration_state", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__unregistered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__unregistered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__monitor_service__url_not_reserved {
            get {
                return ResourceManager.GetString("obrotro__site__monitor_service__url_not_reserved", resourceCulture);
            }
        }
        
        internal static string obrotro__site__permission__no_permission_role {
            get {
                return ResourceManager.GetString("obrotro__site__permission__no_permission_role", resourceCulture);
            }
        }
        
        internal static string obrotro__site__permission__no_right_for_administrator {
            get {
                return ResourceManager.GetString("obrotro__site__permission__no_right_for_administrator", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__broken_database_connection {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__broken_database_connection", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__cannot_connect_configuration_logging_service {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__cannot_connect_configuration_logging_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__cannot_connect_configuration_service {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__cannot_connect_configuration_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__cannot_connect_delegated_administration_service {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__cannot_connect_delegated_administration_service", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__cannot_reach_database {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__cannot_reach_database", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__cannot_reach_site {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__cannot_reach_site", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__database_not_configured {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__database_not_configured", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__database_object_changed {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__database_object_changed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__database_object_removed {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__database_object_removed", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__database_updates_are_not_present_in_database {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__database_updates_are_not_present_in_database", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__drive_information_error {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__drive_information_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__extra_database_object {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__extra_database_object", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__extra_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__extra_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__file_name_not_valid {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__file_name_not_valid", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__incomplete_configuration {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__incomplete_configuration", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__incorrect_database_version {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__incorrect_database_version", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__incorrect_firewall_configuration {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__incorrect_firewall_configuration", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__log_file_access_error {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__log_file_access_error", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__logtocdf_key_is_missing {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__logtocdf_key_is_missing", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__logtocdf_key_is_not_enabled {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__logtocdf_key_is_not_enabled", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__low_disk_space {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__low_disk_space", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__mismatched_configuration_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__mismatched_configuration_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__mismatched_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__mismatched_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__missing_configuration_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__missing_configuration_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__missing_reference_schema {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__missing_reference_schema", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__null_database_connection_string {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__null_database_connection_string", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__unexpected_registered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__unexpected_registered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__unknown_registration_state {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__unknown_registration_state", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__unregistered_service_instance {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__unregistered_service_instance", resourceCulture);
            }
        }
        
        internal static string obrotro__site__storefront_service__url_not_reserved {
            get {
                return ResourceManager.GetString("obrotro__site__storefront_service__url_not_reserved", resourceCulture);
            }
        }
        
        internal static string obrotro__storefront__certificate__certificate_chain_is_complete {
            get {
                return ResourceManager.GetString("obrotro__storefront__certificate__certificate_chain_is_complete", resourceCulture);
            }
        }
        
        internal static string obrotro__storefront__certificate__certificates_are_bound {
            get {
                return ResourceManager.GetString("obrotro__storefront__certificate__certificates_are_bound", resourceCulture);
            }
        }
        
        internal static string obrotro__storefront__certificate__certificates_are_expired {
            get {
                return ResourceManager.GetString("obrotro__storefront__certificate__certificates_are_expired", resourceCulture);
            }
        }
        
        internal static string obrotro__storefront__certificate__certificates_will_expire_soon {
            get {
                return ResourceManager.GetString("obrotro__storefront__certificate__certificates_will_expire_soon", resourceCulture);
            }
        }
        
        internal static string obrotro__storefront__installation__storefront_server_software_installation {
            get {
                return ResourceManager.GetString("obrotro__storefront__installation__storefront_server_software_installation", resourceCulture);
            }
        }
        
        internal static string obrotro__storefront__port__storefront_server_connectivity_to_dc_port_464 {
            get {
                return ResourceManager.GetString("obrotro__storefront__port__storefront_server_connectivity_to_dc_port_464", resourceCulture);
            }
        }
        
        internal static string obrotro__storefront__port__storefront_server_connectivity_to_ddc_port_389 {
            get {
                return ResourceManager.GetString("obrotro__storefront__port__storefront_server_connectivity_to_ddc_port_389", resourceCulture);
            }
        }

        internal static string obrotro__storefront__port__storefront_server_connectivity_to_ddc_port_88 {
            get {
                return ResourceManager.GetString("obrotro__storefront__port__storefront_server_connectivity_to_ddc_port_88", resourceCulture);
            }
        }

        internal static string obrotro__storefront__port__xml_port_in_configuration_file_match_ddc_listening_port {
            get {
                return ResourceManager.GetString("obrotro__storefront__port__xml_port_in_configuration_file_match_ddc_listening_port", resourceCulture);
            }
        }

        internal static string obrotro__storefront__service__obrotro_credential_wallet_service_status {
            get {
                return ResourceManager.GetString("obrotro__storefront__service__obrotro_credential_wallet_service_status", resourceCulture);
            }
        }
        
        internal static string obrotro__storefront__service__obrotro_default_domain_service_status {
            get {
                return ResourceManager.GetString("obrotro__storefront__service__obrotro_default_domain_service_status", resourceCulture);
            }
        }
        
        internal static string obrotro__storefront__web__base_url_can_be_resolved_to_local_ip_address {
            get {
                return ResourceManager.GetString("obrotro__storefront__web__base_url_can_be_resolved_to_local_ip_address", resourceCulture);
            }
        }
        
        internal static string obrotro__storefront__web__base_url_includes_full_fqdn {
            get {
                return ResourceManager.GetString("obrotro__storefront__web__base_url_includes_full_fqdn", resourceCulture);
            }
        }
        
        internal static string obrotro__storefront__web__dotnet_version_used_by_application_pool {
            get {
                return ResourceManager.GetString("obrotro__storefront__web__dotnet_version_used_by_application_pool", resourceCulture);
            }
        }
        
        internal static string obrotro__upm__config__upm_config_check_failed {
            get {
                return ResourceManager.GetString("obrotro__upm__config__upm_config_check_failed", resourceCulture);
            }
        }
        
        internal static string obrotro__vda__config__application_not_found {
            get {
                return ResourceManager.GetString("obrotro__vda__config__application_not_found", resourceCulture);
            }
        }
        
        internal static string obrotro__vda__config__ddc_clock_not_synchronized {
            get {
                return ResourceManager.GetString("obrotro__vda__config__ddc_clock_not_synchronized", resourceCulture);
            }
        }
        
        internal static string obrotro__vda__config__domain_membership_verification_failed {
            get {
                return ResourceManager.GetString("obrotro__vda__config__domain_membership_verification_failed", resourceCulture);
            }
        }
        
        internal static string obrotro__vda__config__not_registered {
            get {
                return ResourceManager.GetString("obrotro__vda__config__not_registered", resourceCulture);
            }
        }
        
        internal static string obrotro__vda__config__software_installation_corrupted {
            get {
                return ResourceManager.GetString("obrotro__vda__config__software_installation_corrupted", resourceCulture);
            }
        }
        
        internal static string obrotro__vda__config__uvi_driver_hook_failed {
            get {
                return ResourceManager.GetString("obrotro__vda__config__uvi_driver_hook_failed", resourceCulture);
            }
        }
        
        internal static string obrotro__vda__config__uvi_driver_hook_warning {
            get {
                return ResourceManager.GetString("obrotro__vda__config__uvi_driver_hook_warning", resourceCulture);
            }
        }
        
        internal static string obrotro__vda__desktop_service__invalid_status {
            get {
                return ResourceManager.GetString("obrotro__vda__desktop_service__invalid_status", resourceCulture);
            }
        }
        
        internal static string obrotro__vda__network__cannot_communicate_ddc {
            get {
                return ResourceManager.GetString("obrotro__vda__network__cannot_communicate_ddc", resourceCulture);
            }
        }
        
        internal static string obrotro__vda__network__communication_port_unavailable {
            get {
                return ResourceManager.GetString("obrotro__vda__network__communication_port_unavailable", resourceCulture);
            }
        }
        
        internal static string obrotro__vda__network__registration_port_unreachable {
            get {
                return ResourceManager.GetString("obrotro__vda__network__registration_port_unreachable", resourceCulture);
            }
        }
        
        internal static string obrotro__vda__rds__client_access_license_grace_period {
            get {
                return ResourceManager.GetString("obrotro__vda__rds__client_access_license_grace_period", resourceCulture);
            }
        }
        
        internal static string obrotro__vda__rds__license_invalid {
            get {
                return ResourceManager.GetString("obrotro__vda__rds__license_invalid", resourceCulture);
            }
        }
        
        internal static string obrotro__vda__session_launch_application_launch_registry_incorrect {
            get {
                return ResourceManager.GetString("obrotro__vda__session_launch_application_launch_registry_incorrect", resourceCulture);
            }
        }
        
        internal static string obrotro__vda__session_launch_black_screen_registry_incorrect {
            get {
                return ResourceManager.GetString("obrotro__vda__session_launch_black_screen_registry_incorrect", resourceCulture);
            }
        }
        
        internal static string obrotro__vda__session_launch_service__incorrect_firewall_config {
            get {
                return ResourceManager.GetString("obrotro__vda__session_launch_service__incorrect_firewall_config", resourceCulture);
            }
        }
        
        internal static string obrotro__vda__session_launch_service__invalid_status {
            get {
                return ResourceManager.GetString("obrotro__vda__session_launch_service__invalid_status", resourceCulture);
            }
        }
        
        internal static string obrotro__vda__session_launch_service__port_unavailable {
            get {
                return ResourceManager.GetString("obrotro__vda__session_launch_service__port_unavailable", resourceCulture);
            }
        }
    }
}
