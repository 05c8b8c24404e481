using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Configuration;

using Obrotro.DeliveryServices.DazzleResources.Workflow;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Workflow.NFuse.Configuration
{
    /// <summary>
    /// Parser and aggregator for configurations on NFuse Workflow Adaptors.
    /// </summary>
    public class NFuseWorkflowConfigurationParser
    {
        /// <summary>
        /// the default section name
        /// </summary>
        public const String DefaultSectionName = "obrotro.deliveryservices/workflow/nfuseWorkflowAdaptors";

        string sectionName;

        /// <summary>
        /// Constructs a instance of NFuseWorkflowConfigurationParser
        /// </summary>
        public NFuseWorkflowConfigurationParser()
        {
            sectionName = DefaultSectionName;
        }
       
        /// <summary>
        /// The section name where the NFuse Workflow configurations are defined.
        /// </summary>
        public string SectionName
        {
            get { return sectionName; }
            set
            {
                // Rejects null and empty names only; a whitespace name is accepted and fails later
                // when the section lookup finds nothing.
                if (String.IsNullOrEmpty(value))
                    throw new ArgumentOutOfRangeException("value");

                sectionName = value;
            }
        }

        /// <summary>
        /// Creates a collection of Workflow Adaptors based on the default Configuration section
        /// </summary>
        /// <returns>The collection of NFuse Workflow Adaptors</returns>
        public IWorkflowAdaptorCollection CreateAdaptors()
        {
            // Uses the current SectionName, which defaults to DefaultSectionName unless it has
            // been reassigned.
            return CreateAdaptorsFromSection(SectionName);
        }


        /// <summary>
        /// Creates a collection of Workflow Adaptors based on a specific Configuration section
        /// </summary>
        /// <param name="sectionPath">the physical path of the section definition in the config file structure</param>
        /// <returns>The collection of NFuse Workflow Adaptors</returns>
        public IWorkflowAdaptorCollection CreateAdaptorsFromSection(String sectionPath)
        {
            Trace.WriteLine(String.Format("NFuseWorkflowConfigurationParser: creating adaptors from '{0}'", sectionPath));

            var section = GetConfigurationSection(sectionPath);
            // A section that exists but has no Adaptors collection is reported with the same
            // message as a missing section, so callers cannot tell the two apart.
            if (section.Adaptors == null)
            {
                throw new ConfigurationErrorsException
                (
                    String.Format(Properties.Resources.InvalidSection, sectionPath)
                );
            }

            Trace.WriteLine(String.Format("NFuseWorkflowConfigurationParser: section had {0} definitions", section.Adaptors.Count));
            List<IWorkflowAdaptor> adaptors = new List<IWorkflowAdaptor>();
            // One adaptor is built per element, in configuration order. An empty collection is not
            // an error and yields an empty result. Any exception from building an element
            // propagates and no collection is returned.
            foreach (NFuseWorkflowAdaptorElement element in section.Adaptors)
            {
                Trace.WriteLine(String.Format("NFuseWorkflowConfigurationParser: adding adaptor '{0}'", element.Name));

                NFuseWorkflowAdaptorConfiguration configuration = new NFuseWorkflowAdaptorConfiguration(element);
                adaptors.Add(new NFuseWorkflowAdaptor(configuration));
            }

            // The count traced here can differ from the definition count traced above if the
            // collection drops or merges entries.
            WorkflowAdaptorCollection result = new WorkflowAdaptorCollection(adaptors);
            Trace.WriteLine(String.Format("NFuseWorkflowConfigurationParser: resulting collection has {0} adaptors", result.Count));

            return result;
        }
        

        /// <summary>
        /// Returns the section only when it exists and is an NFuseWorkflowSection; a missing
        /// section or one of another type both yield null from the cast and end in the same
        /// InvalidSection error.
        /// </summary>
        private static NFuseWorkflowSection GetConfigurationSection(String sectionPath)
        {
           NFuseWorkflowSection section = 
               ConfigurationUtil.GetSection(sectionPath) as NFuseWorkflowSection;

           if (section == null)
           {
               throw new ConfigurationErrorsException
               (
                   String.Format(Properties.Resources.InvalidSection, sectionPath)
               );
           }

           return section;
        }
    }
}
