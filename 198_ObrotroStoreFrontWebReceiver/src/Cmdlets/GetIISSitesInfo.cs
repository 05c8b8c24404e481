/*
 * Reads the IIS sites from IisUtilities, copies them into the ReceiverForWeb model types, and
 * writes the resulting IISSites to the pipeline as a single object. ProcessRecord calls
 * ConvertToModel, which maps each site through ConvertToISSSite. That method maps the site's
 * applications, each with its virtual directories, and the site's bindings through the collection
 * helpers. Every helper builds a new collection in source order, so the output mirrors the IIS
 * list item for item. Any exception, whether from reading IIS or from mapping, is logged, traced
 * and reported as a non-terminating error.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.StoreFront.WebReceiver.Cmdlets
{
    /// <summary>
    /// Gets the IIS sites information.
    /// </summary>
    /// <remarks>
    /// Returns the sites of IIS with their applications and bindings.
    /// </remarks>
    [CmdletDescription("Get the IISSites information",
                       @"Get the IISSites information.")]
    [CmdletExample(ExampleName = "Get IISSites information",
                   ExampleCommand = @"$iisSiteInfo = Get-STFIISSitesInfo",
                   ExampleRemarks = "Get the IISSites information.",
                   ExampleOutput = @"Name                 : {Default Web Site}
Id                 : {1}
Binding                 : {Obrotro.StoreFront.Model.ReceiverForWeb.WebSiteBinding}
Applications                 : {Default Web Site, Configuration, Roaming, AGServices...}
")]
    [CmdletRelatedCmdlets(typeof(SetWebReceiverApplicationShortcuts))]
    [CmdletAttribute(VerbsCommon.Get, "STFIISSitesInfo", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    [OutputType(typeof(IISSites))]
    public class GetIISSitesInfo : SDKInstallCmdletBase
    {
        private const string Noun = "IISSitesInfo";


        /// <summary>
        /// Writes the information of all IIS sites.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // The whole tree is converted before anything is written, so a failure part-way
                // through leaves the pipeline with no partial result.
                var iisSitesInfo = ConvertToModel(IisUtilities.GetIISSitesInfo());
                // WriteObject without enumeration sends the IISSites collection as one object
                // rather than one object per site.
                WriteObject(iisSitesInfo);
            }
            catch (Exception ex)
            {
                // The exception is logged and its full text traced, then it is reported through
                // WriteError, which lets PowerShell carry on with later input instead of stopping.
                LogException(ex, 1, 2855, false);
                TraceLine(String.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.ObjectNotFound, null));
            }
        }

        /// <summary>
        /// An empty site list yields an empty IISSites. A null list makes the foreach throw, and
        /// ProcessRecord catches that.
        /// </summary>
        private IISSites ConvertToModel(List<IWebSite> list)
        {
            var result = new IISSites();
            foreach (var l in list)
            {
                result.Add(ConvertToISSSite(l));
            }
            return result;
        }

        /// <summary>
        /// Name and Id are copied as they are. The model's Binding property receives the whole
        /// collection of the site's bindings, not a single binding.
        /// </summary>
        private IISSite ConvertToISSSite(IWebSite item)
        {
            return new IISSite()
            {
                Name = item.Name, 
                Id = item.Id, 
                Applications = ConvertToCollectionWebApplicationModel(item.Applications), 
                Binding = ConvertToCollectionWebSiteBindingModel(item.Bindings)
            };
        }			

        /// <summary>
        /// Each call builds a fresh Collection in the same order as the IIS-side list.
        /// </summary>
        private System.Collections.ObjectModel.Collection<WebApplication> ConvertToCollectionWebApplicationModel(System.Collections.Generic.IList<IWebApplication> list)
        {
            var result = new System.Collections.ObjectModel.Collection<WebApplication>();
            foreach (var l in list)
            {
                result.Add(ConvertToWebApplicationModel(l));
            }
            return result;
        }
				
        private WebApplication ConvertToWebApplicationModel(IWebApplication item)
        {
            return new WebApplication()
            {
                VirtualPath = item.VirtualPath, 
                Name = item.Name, 
                AppPool = item.AppPool, 
                Folder = item.Folder, 
                VirtualDirectories = ConvertToListVirtualDirectory(item.VirtualDirectories)
            };
        }
			
        private System.Collections.ObjectModel.Collection<WebSiteBinding> ConvertToCollectionWebSiteBindingModel(System.Collections.Generic.IList<IWebSiteBinding> list)
        {
            var result = new System.Collections.ObjectModel.Collection<WebSiteBinding>();
            foreach (var l in list)
            {
                result.Add(ConvertToWebSiteBindingModel(l));
            }
            return result;
        }
				
        /// <summary>
        /// HostSource is stored in its string form, so the model carries text rather than the
        /// IIS-side type. The other fields are copied unchanged.
        /// </summary>
        private WebSiteBinding ConvertToWebSiteBindingModel(IWebSiteBinding item)
        {
            return new WebSiteBinding()
            {
                BaseUrl = item.BaseUrl, 
                Port = item.Port, 
                Information = item.Information, 
                HostSource = item.HostSource.ToString(), 
                Host = item.Host, 
                Certificate = item.Certificate, 
                Protocol = item.Protocol
            };
        }
				
        /// <summary>
        /// Unlike the other helpers, this returns a List. Each entry copies the absolute virtual
        /// path, physical path and virtual path.
        /// </summary>
        private List<VirtualDirectory> ConvertToListVirtualDirectory(System.Collections.Generic.IList<IVirtualDirectory> list)
        {
            var result = new System.Collections.Generic.List<VirtualDirectory>();
            foreach (var l in list)
            {
                result.Add(
                    new VirtualDirectory()
                    {
                        AbsoluteVirtualPath = l.AbsoluteVirtualPath, 
                        PhysicalPath = l.PhysicalPath, 
                        VirtualPath = l.VirtualPath
                    }
                );
            }
            return result;
        }
    }
}
