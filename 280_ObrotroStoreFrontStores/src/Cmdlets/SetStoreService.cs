/*
 * Changes settings on an existing store service object passed in or piped to Set-STFStoreService.
 * ProcessRecord checks site and ICA signing arguments, confirms through ShouldProcess and, for
 * RDP-only stores, possibly ShouldContinue. It then applies each setting only when its parameter
 * was bound, changing the StoreService object in memory. Some branches save related objects right
 * away (roaming service, web receiver services, authentication service) or add or remove the
 * protocol transition component, while the store itself is saved once at the end. Exceptions are
 * logged and emitted as non-terminating errors, so an exception after one of those early saves
 * leaves that save in place while the store is not saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.StoreFront.Model.Common;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.Stores.ProtocolTransition;
using Obrotro.DeliveryServices.CoreUtilities;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Web;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Framework;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.Authentication;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.ConfigurationManager.Attributes;

namespace Obrotro.StoreFront.Stores.Cmdlets
{
	/// <summary>
	/// Configure high level options on the Store service
	/// </summary>
	[CmdletDescription("Configure the Store service", "Configure high level options on the Store service.")]
	[CmdletRelatedCmdlets(typeof(GetStoreService), typeof(RemoveStoreService))]
	[CmdletExample(ExampleName = "Sign Ica files", ExampleCommand = @"$storeService = Get-STFStoreService
Set-STFStoreService $storeService -IcaFileSigning $true -IcaFileSigningCertificateThumbprint a909502dd82ae41433e6f83886b00d4277a32a7b",
		ExampleRemarks = "Configure the Store to sign ica files using the certificate with the supplied thumbprint.")]
	[Cmdlet(VerbsCommon.Set, "STF" + Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
	public class SetStoreService : SDKInstallCmdletBase
	{
		/// <summary>
		/// The "Services" folder under the install directory read from the registry, computed when
		/// the cmdlet object is created; only the Kerberos branch uses it to locate the
		/// ProtocolTransition component.
		/// </summary>
		readonly string servicesPath = Path.Combine(DSRegistry.GetRegistry().Path.InstallDir, "Services");
		const string Noun = "StoreService";

		/// <summary>
		/// The Store service
		/// </summary>
		[Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Store service")]
		[Alias("InputObject")]
		[ValidateNotNullOrEmpty]
		public StoreService StoreService { get; set; }

		/// <summary>
		/// Configure the Store to launch all requests using the RDP protocol
		/// </summary>
		[Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Configure the Store to launch all requests using the RDP protocol.")]
		public bool RDPOnly { get; set; }

		/// <summary>
		/// The Ica template to use when launching an application or desktop
		/// </summary>
		[Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Ica template to use when launching an application or desktop.")]
		public string IcaTemplateName { get; set; }

		/// <summary>
		/// Sign the ica file used for launch
		/// </summary>
		[Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Sign the ica file used for launch.")]
		public bool IcaFileSigning { get; set; }

		/// <summary>
		/// The certificate used for signing the ica file
		/// </summary>
		[Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Thumbprint of the certificate to use for signing the ica file.")]
		[ValidateNotNullOrEmpty]
		public string IcaFileSigningCertificateThumbprint { get; set; }

		/// <summary>
		/// Algorithm used to sign the ica file
		/// </summary>
		[Parameter(Position = 5, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Algorithm used to sign the ica file. The setting should not normally require changing from the default.")]
		[ValidateNotNullOrEmpty]
		public string IcaFileSigningHashAlgorithm { get; set; }

		/// <summary>
		/// The Authentication Service the Store should use
		/// </summary>
		[Parameter(Position = 6, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The Authentication service and the Store should use. Will result in the Store using the authentication protocols of the service.")]
		[ValidateNotNull]
		public AuthenticationService AuthenticationService { get; set; }

		/// <summary>
		/// Turns on Kerberos delegation for legacy constrained delegation
		/// </summary>
		[Parameter(Position = 7, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Turn on Kerberos delegation for the Store to support XenApp 6.5 and earlier constrained delegation.")]
		[ValidateNotNull]
		public bool KerberosDelegation { get; set; }

		/// <summary>
		/// Force settings to be applied ignoring confirm prompts
		/// </summary>
		[Parameter(Position = 8, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Force settings to be applied ignoring confirmation prompts.")]
		public SwitchParameter Force { get; set; }

		/// <summary>
		/// Allow sessions to be reconnected
		/// </summary>
		[Parameter(Position = 9, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Allow sessions to be reconnected.")]
		public bool AllowSessionReconnect { get; set; }

		/// <summary>
		/// Substitute desktop image from XenApp\RalveVan with StoreFront default
		/// </summary>
		[Parameter(Position = 10, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Substitute the desktop image provided by XenApp\\RalveVan with the StoreFront default.")]
		public bool SubstituteDesktopImage { get; set; }

		/// <summary>
		/// Unified Receiver endpoints
		/// </summary>
		[Parameter(Position = 11, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Choose the classic of unified Receiver experience.")]
		[ValidateNotNull]
		public WebReceiverService UnifiedReceiver { get; set; }

		/// <summary>
		/// Locks-down all the resources delivered by Store
		/// </summary>
		[Parameter(Position = 12, Mandatory = false, ValueFromPipeline = false, HelpMessage = "All the resources delivered by locked-down Store are auto subscribed and do not allow for un-subscription.")]
		[ValidateNotNull]
		public bool LockedDown { get; set; }

		/// <summary>
		/// Output the resulting Store service
		/// </summary>
		[Parameter(Position = 13, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Output the resulting Store service.")]
		public SwitchParameter PassThru { get; set; }

		protected override void ProcessRecord()
		{
			try
			{
				// Only checked when -AuthenticationService is given; it compares the existing
				// store's site with the new service's site.
				if (AuthenticationService != null && StoreService.SiteId != AuthenticationService.SiteId)
				{
					throw new Exception("The Site Ids for the Store Service and Authentication Service are not equal.");
				}

				// Runs before ShouldProcess, so a missing signing certificate is reported even
				// under -WhatIf.
				AssertIcaSigningParameters();

				if (!this.ShouldProcess(StoreService.ToString()))
				{
					return;
				}

				// A second prompt after ShouldProcess; returning false skips every change,
				// including the final save.
				if (!ValidateIcaDefaultParameters())
				{
					return;
				}

				if (ParameterIsPresent("RDPOnly"))
				{
					ConfigureRDPLaunch();
				}

				if (ParameterIsPresent("IcaFileSigning"))
				{
					ConfigureIcaSigning();
				}

				// GetParameterValueOrDefault keeps the current value when the parameter is
				// unbound, so, here and in the next two lines, an omitted bool does not reset the
				// setting to false.
				StoreService.IcaLaunchDefaults.TemplateName = GetParameterValueOrDefault("IcaTemplateName", IcaTemplateName, StoreService.IcaLaunchDefaults.TemplateName);

				StoreService.Service.AllowSessionReconnect = GetParameterValueOrDefault("AllowSessionReconnect", AllowSessionReconnect, StoreService.Service.AllowSessionReconnect);

				StoreService.Service.SubstituteDesktopImage = GetParameterValueOrDefault("SubstituteDesktopImage", SubstituteDesktopImage, StoreService.Service.SubstituteDesktopImage);

				StoreManagement storeManager = new StoreManagement(FrameworkManagement);

                if (ParameterIsPresent("LockedDown"))
				{
					// Uses the first roaming-service feature found for the store's site; it is
					// saved immediately, separately from the store save at the end.
					var roamingService = FrameworkManagement.GetRootConfigBasedFeatures(new RoamingServiceFactory(StoreService.SiteId)).First() as RoamingService;
					if (roamingService == null)    throw new Exception("Roaming service not found");
					storeManager.ConfigureLockedDownStore(StoreService, roamingService, LockedDown);
					roamingService.Save();
				}

				// Change authentication services
				if (ParameterIsPresent("AuthenticationService"))
				{
					// Read before RemoveAuthenticationService, since the store's current link is
					// what identifies the old service.
					var oldAuthenticationService = storeManager.GetStoreAuthenticationService(StoreService);

					// Update store
					var storeService = (IAuthenticatedService)StoreService;
					storeService.RemoveAuthenticationService(oldAuthenticationService);
					// The hostbase URL comes from the IIS site of the new authentication service,
					// which the site check at the top makes the same site as the store.
					storeService.SetAuthenticationService(AuthenticationService, FrameworkManagement.GetSite(AuthenticationService.SiteId).HostbaseUrl);

                    StoreManagement storeManagement = new StoreManagement(FrameworkManagement);

                    // Update receiver for web sites
                    IEnumerable<WebReceiverService> attachedWebReceiverServices = storeManagement.GetStoreWebReceiverServices(StoreService, IisUtilities);
                    // Every web receiver attached to the store is re-pointed the same way and
                    // saved one by one.
                    foreach (var webReceiverService in attachedWebReceiverServices)
					{
						var receiverService = (IAuthenticatedService)webReceiverService;
						receiverService.RemoveAuthenticationService(oldAuthenticationService);
						receiverService.SetAuthenticationService(AuthenticationService, FrameworkManagement.GetSite(AuthenticationService.SiteId).HostbaseUrl);
						webReceiverService.Save();
					}

					// Remove old authentication service if no longer used
					AuthenticationManager am = new AuthenticationManager(FrameworkManagement);
					// Queried after the store and its web receivers were re-pointed; the old
					// service is removed only if no store service is returned for it.
					IEnumerable<StoreService> StoreServices = am.GetAuthenticationStoreServices(oldAuthenticationService);
					if (!StoreServices.Any())
					{
						am.RemoveAuthenticationService(oldAuthenticationService);
					}

					// The new authentication service is saved here, before the store itself.
					AuthenticationService.Save();
				}

				// Change the unified receiver classic or unified
				if (ParameterIsPresent("UnifiedReceiver"))
				{
					// Switching between classic and unified receiver endpoints is handled entirely
					// by StoreManagement.
					storeManager.SetReceiverEndpoints(StoreService, UnifiedReceiver);
				}

				// Kerberos delegation 
				if (ParameterIsPresent("KerberosDelegation"))
				{
					// Install the protocol transition component if not already installed
					ProtocolTransitionInstaller installer = new ProtocolTransitionInstaller(FrameworkManagement, CertificateManagement, SecurityGroupManagement);
					// The component changes only on a real transition: asking to enable when
					// already enabled, or disable when already off, just reassigns the flag below.
					if (KerberosDelegation && !StoreService.Authentication.KerberosDelegation)
					{
						installer.AddProtocolTransition(Path.Combine(servicesPath, "ProtocolTransition"), null, true);
					}
					else if (!KerberosDelegation && StoreService.Authentication.KerberosDelegation)
					{
						// Remove the protocol transition component if no other stores are using it
						if (!FrameworkManagement.GetRootConfigBasedFeatures(new StoreServiceFactory(-1)).Cast<StoreService>().Any(
							store => store.Authentication.KerberosDelegation && !(store.VirtualPath.Equals(StoreService.VirtualPath) && store.SiteId == StoreService.SiteId)))
						{
							// Reached only when no store from StoreServiceFactory(-1), other than
							// this one (matched by both virtual path and site id), has Kerberos
							// delegation on, so a component shared with other stores is kept.
							installer.RemoveProtocolTransition();
						}
					}
					// Set after the install/remove decision, because that decision compares the
					// requested value with the store's previous one.
					StoreService.Authentication.KerberosDelegation = KerberosDelegation;
				}

				// A single save persists every store change made above, including those from
				// ConfigureRDPLaunch and ConfigureIcaSigning.
				StoreService.Save();

				if (PassThru)
				{
					WriteObject(StoreService);
				}
			}
			catch (Exception ex)
			{
				LogException(ex, (short)1, (short)2854, false);
				TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
				// The message is built by formatting the whole exception with the SetStoreError
				// resource; the caught exception is not attached as inner exception, only its type
				// name as error id.
				WriteError(new ErrorRecord(
					new Exception(string.Format(Properties.Resources.SetStoreError, ex)), ex.GetType().FullName, ErrorCategory.NotSpecified, null));
			}
		}

		void ConfigureIcaSigning()
		{
			// Enabled always follows the parameter; turning signing off leaves the hash algorithm
			// and certificate entry untouched.
			StoreService.IcaFileSigning.Enabled = IcaFileSigning;
			if (IcaFileSigning)
			{
				StoreService.IcaFileSigning.HashAlgorithm = GetParameterValueOrDefault("IcaFileSigningHashAlgorithm", IcaFileSigningHashAlgorithm, StoreService.IcaFileSigning.HashAlgorithm);
			
				// Thumbprints are matched with exact string Equals. Example: thumbprint "ab12" not
				// listed adds a Certificate with a new GUID id and points signing at it; a later
				// run with "ab12" finds that entry and reuses its id.
				var storeCertificate = StoreService.Certificates.FirstOrDefault(cert => cert.Thumbprint.Equals(IcaFileSigningCertificateThumbprint));
				if (storeCertificate == null)
				{
					var certificateId = Guid.NewGuid().ToString();
					StoreService.Certificates.Add(new Certificate(certificateId) { Thumbprint = IcaFileSigningCertificateThumbprint });
					StoreService.IcaFileSigning.CertificateId = certificateId;
				}
				else
				{
					StoreService.IcaFileSigning.CertificateId = storeCertificate.Id;
				}
			}
		}

		void ConfigureRDPLaunch()
{
			if (RDPOnly)
			{
				// The Contains check keeps "rdpOnly" from being added twice; the Remove in the
				// else branch does nothing if it is absent.
				if (!StoreService.Resources.ApplicationAccessMethods.Contains("rdpOnly"))
				{
					StoreService.Resources.ApplicationAccessMethods.Add("rdpOnly");
				}
				// Client type and template change together, so an RDP-only store launches with the
				// "RDP" template and reverting restores "ica30" with no template.
				StoreService.IcaLaunchDefaults.ClientType = "rdp";				
				StoreService.IcaLaunchDefaults.TemplateName = "RDP";
			}
			else
			{
				StoreService.Resources.ApplicationAccessMethods.Remove("rdpOnly");
				StoreService.IcaLaunchDefaults.ClientType = "ica30";
				StoreService.IcaLaunchDefaults.TemplateName = string.Empty;
			}
		}

		bool ValidateIcaDefaultParameters()
		{
			if ((RDPOnly || StoreService.Resources.ApplicationAccessMethods.Contains("rdpOnly")) &&
				ParameterIsPresent("IcaTemplateName") && !Force && !ShouldContinue(Properties.Resources.StoreIsRDPWarning, Properties.Resources.StoreIsRDPCaption))
			{
				return false;
			}

			return true;
		}

		void AssertIcaSigningParameters()
		{
			if (ParameterIsPresent("IcaFileSigning") && IcaFileSigning)
			{
				// The thumbprint counts as missing when unbound or empty; the exception is raised
				// only if the store has no CertificateId either, so signing can be re-enabled
				// using a certificate configured earlier.
				bool missingCertThumbprint = !ParameterIsPresent("IcaFileSigningCertificateThumbprint") || string.IsNullOrEmpty(IcaFileSigningCertificateThumbprint);
				if (missingCertThumbprint &&
					string.IsNullOrEmpty(StoreService.IcaFileSigning.CertificateId))
				{
					throw new ParameterBindingException("IcaFileSigningCertificateThumbprint");
				}
			}
		}
	}
}
