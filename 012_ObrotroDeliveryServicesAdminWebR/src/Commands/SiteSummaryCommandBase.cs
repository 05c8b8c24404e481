/*
 * Shared base for commands whose results describe a web receiver site. Derived classes supply
 * CommandText and SetResult, and the protected CreateSummary turns one result PSObject into a
 * WebReceiverSiteSummary. CreateSummary reads named members through PowerShellObjectUtils and uses
 * the private helpers below to convert several string members into enums, seconds or view options.
 * Many member names match the parameter names that the Set and Update commands send, such as
 * LoginFormTimeout, CategoryViewCollapsed and ClassicEnabled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.StoreFront.Model.ReceiverForWeb;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    public abstract class SiteSummaryCommandBase : PowerShellCommandBase, IPowerShellCommand
    {
        public abstract string CommandText { get; }
        public abstract void SetResult(Collection<PSObject> results);

        protected WebReceiverSiteSummary CreateSummary(PSObject psObject)
        {
            // Both certificates are read first and wrapped in Certificate only when present, so a
            // missing certificate leaves the matching summary property null.
            var tsCert = PowerShellObjectUtils.GetCertificateMemberValue(psObject, "ServiceTokenCertificate");
            var serverCert = PowerShellObjectUtils.GetCertificateMemberValue(psObject, "IISCertificate");

            // Several summary properties take different names from the members they read:
            // UpgradeAtLogin feeds UpdateAtLogin, LoginFormTimeout feeds SignInTimeout,
            // ShowDesktopsViewer feeds DesktopViewer, and MacOS and Win32 feed MacOSPath and
            // Win32Path. ShowApps and ShowDesktops combine into one ViewOption, and ClassicEnabled
            // selects Classic when true and Modern otherwise.
            var webReceiverSiteSummary = new WebReceiverSiteSummary
            {
                Url = PowerShellObjectUtils.GetStringMemberValue(psObject, "Url"),
                IISSiteDetails = IISUtils.GetIISSiteDetails(psObject),
                IISCertificate = serverCert != null ? new Certificate(serverCert) : null,
                ServiceTokenCertificate = tsCert != null ? new Certificate(tsCert) : null,
                ServiceTokenCertificateId = PowerShellObjectUtils.GetStringMemberValue(psObject, "ServiceTokenCertificateId"),
                StoreUrl = PowerShellObjectUtils.GetStringMemberValue(psObject, "StoreUrl"),
                UseHttps = PowerShellObjectUtils.GetBoolMemberValue(psObject, "UseHttps"),
                HTML5Setting = ToHTML5Settings(PowerShellObjectUtils.GetStringMemberValue(psObject, "HTML5Configuration")),
                MacOSPath = PowerShellObjectUtils.GetStringMemberValue(psObject, "MacOS"),
                MacInstallerVirtualPath = PowerShellObjectUtils.GetStringMemberValue(psObject, "MacInstallerVirtualPath"),
                MacInstallerUploadPath = PowerShellObjectUtils.GetStringMemberValue(psObject, "MacInstallerUploadPath"),
                Win32Path = PowerShellObjectUtils.GetStringMemberValue(psObject, "Win32"),
                WindowsInstallerVirtualPath = PowerShellObjectUtils.GetStringMemberValue(psObject, "WindowsInstallerVirtualPath"),
                WindowsInstallerUploadPath = PowerShellObjectUtils.GetStringMemberValue(psObject, "WindowsInstallerUploadPath"),
                InstallerWindowsSourceType = ToInstallerSourceType(PowerShellObjectUtils.GetStringMemberValue(psObject, "InstallerWindowsSourceType")),
                InstallerMacSourceType = ToInstallerSourceType(PowerShellObjectUtils.GetStringMemberValue(psObject, "InstallerMacSourceType")),
                UpdateAtLogin = PowerShellObjectUtils.GetBoolMemberValue(psObject, "UpgradeAtLogin"),
                SingleTabLaunch = PowerShellObjectUtils.GetBoolMemberValue(psObject, "SingleTabLaunch"),
                EnabledHDXPlugin = PowerShellObjectUtils.GetBoolMemberValue(psObject, "EnabledHDXPlugin"),
                HTML5Version = PowerShellObjectUtils.GetStringMemberValue(psObject, "HTML5Version"),
                IsAnonymousStore = PowerShellObjectUtils.GetBoolMemberValue(psObject, "IsAnonymousStore"),
                SessionStateTimeout = PowerShellObjectUtils.GetIntMemberValue(psObject, "SessionStateTimeout"),
                CommAttempts = PowerShellObjectUtils.GetIntMemberValue(psObject, "CommunicationAttempts"),
                CommTimeout = ToSecondsFromTimeStamp(PowerShellObjectUtils.GetStringMemberValue(psObject, "CommunicationTimeout")),
                SignInTimeout = PowerShellObjectUtils.GetIntMemberValue(psObject, "LoginFormTimeout"),
                CategoryViewCollapsed = PowerShellObjectUtils.GetBoolMemberValue(psObject, "CategoryViewCollapsed"),
                MoveAppToUncategorized = PowerShellObjectUtils.GetBoolMemberValue(psObject, "MoveAppToUncategorized"),
                IsWorkspaceControlEnabled = PowerShellObjectUtils.GetBoolMemberValue(psObject, "IsWorkspaceControlEnabled"),
                AutoReconnectAtLogon = PowerShellObjectUtils.GetBoolMemberValue(psObject, "AutoReconnectAtLogon"),
                LogoffAction = ToLogoffAction(PowerShellObjectUtils.GetStringMemberValue(psObject, "LogoffAction")),
                ShowReconnectButton = PowerShellObjectUtils.GetBoolMemberValue(psObject, "ShowReconnectButton"),
                ShowDisconnectButton = PowerShellObjectUtils.GetBoolMemberValue(psObject, "ShowDisconnectButton"),
                AutoLaunchDesktop = PowerShellObjectUtils.GetBoolMemberValue(psObject, "AutoLaunchDesktop"),
                DesktopViewer = PowerShellObjectUtils.GetBoolMemberValue(psObject, "ShowDesktopsViewer"),
                NativeConfig = PowerShellObjectUtils.GetBoolMemberValue(psObject, "NativeConfig"),
                ViewOption = UiViewsHelper.ToViewOptions(
                    PowerShellObjectUtils.GetBoolMemberValue(psObject, "ShowApps"),
                    PowerShellObjectUtils.GetBoolMemberValue(psObject, "ShowDesktops")),
                DefaultView = UiViewsHelper.ToDefaultView(PowerShellObjectUtils.GetStringMemberValue(psObject, "DefaultView")),
                MultiClickTimeout = PowerShellObjectUtils.GetIntMemberValue(psObject, "MultiClickTimeout"),
                WebsiteType = PowerShellObjectUtils.GetBoolMemberValue(psObject, "ClassicEnabled") ? ReceiverExperience.Classic : ReceiverExperience.Modern
            };
            // Authentication names are appended to the summary's own list rather than assigned in
            // the initializer. GetAuthMethods returns an empty list when there is nothing to add.
            webReceiverSiteSummary.AuthenticationMethodNamesList.AddRange(GetAuthMethods(psObject));
            return webReceiverSiteSummary;
        }

        /// <summary>
        /// Parses a time-span string and returns its total seconds, keeping fractions: "00:01:30"
        /// gives 90 and "00:00:00.5" gives 0.5. A null or unparsable string makes TimeSpan.Parse
        /// throw, which aborts the whole summary.
        /// </summary>
        private static double ToSecondsFromTimeStamp(string input)
        {
            return TimeSpan.Parse(input).TotalSeconds;
        }

        /// <summary>
        /// Compares the input case-insensitively with the enum names, so "googledrive" gives
        /// GoogleDrive. Any value that matches neither LocalFileSystem nor GoogleDrive falls to
        /// ExternalUrlLocation. The input must not be null, because Equals is called on it.
        /// </summary>
        private static InstallerSourceType ToInstallerSourceType(string input)
        {
            if (input.Equals(InstallerSourceType.LocalFileSystem.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                return InstallerSourceType.LocalFileSystem;
            }
            if (input.Equals(InstallerSourceType.GoogleDrive.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                return InstallerSourceType.GoogleDrive;
            }
            return InstallerSourceType.ExternalUrlLocation;
        }

        /// <summary>
        /// Follows the installer mapping: Terminate and DoNothing match case-insensitively, and
        /// everything else becomes RedirectToPostLogoffPage. This lets the lower-cased name that
        /// UpdateWorkspaceControlSettingsCommand sends, such as "donothing", map back to DoNothing.
        /// </summary>
        private static LogoffAction ToLogoffAction(string input)
        {
            if (input.Equals(LogoffAction.Terminate.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                return LogoffAction.Terminate;
            }
            if (input.Equals(LogoffAction.DoNothing.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                return LogoffAction.DoNothing;
            }
            return LogoffAction.RedirectToPostLogoffPage;
        }

        /// <summary>
        /// Preferred and Full match case-insensitively, and any other string yields Off.
        /// </summary>
        private static HTML5Settings ToHTML5Settings(string input)
        {
            if (input.Equals(HTML5Settings.Preferred.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                return HTML5Settings.Preferred;
            }
            if (input.Equals(HTML5Settings.Full.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                return HTML5Settings.Full;
            }
            return HTML5Settings.Off;
        }

        /// <summary>
        /// Returns the AllowedAuthMethods member as strings in their original order. It returns an
        /// empty list when the object is null or the member is null or empty. The member must hold
        /// an object array, because it is cast directly.
        /// </summary>
        private static List<string> GetAuthMethods(PSObject psObject)
        {
            if (psObject == null)
            {
                return new List<string>();
            }

            var authMethods = (object[])PowerShellObjectUtils.GetMemberValue(psObject, "AllowedAuthMethods");
            if (authMethods == null || !authMethods.Any())
            {
                return new List<string>();
            }
            // An array whose first element is null counts as no methods at all: {A, B} gives ["A",
            // "B"], while {null} gives an empty list.
            if (authMethods[0] == null)
            {
                return new List<string>();
            }
            return authMethods.Select(authMethod => authMethod.ToString()).ToList();
        }
    }
}
