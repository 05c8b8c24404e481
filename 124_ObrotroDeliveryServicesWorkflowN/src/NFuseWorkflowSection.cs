/*
 * Binds the adaptor collection as the section's unnamed default collection, so its entries sit
 * directly inside the section element. It converts between the section and a WorkflowAdaptors
 * model by handing the nested adaptor list to that collection.
 */
using Obrotro.StoreFront.Model.Workflow;
using Obrotro.StoreFrontConfiguration.Interfaces;
using System;
using System.Configuration;

namespace Obrotro.DeliveryServices.Workflow.NFuse.Configuration
{
	public class NFuseWorkflowSection : ConfigurationSection, IConfigManagementSection, IConfigManagement
	{
		[ConfigurationProperty("", IsDefaultCollection = true, IsRequired = true)]
		public NFuseWorkflowAdaptorElementCollection Adaptors
		{
			get { return (NFuseWorkflowAdaptorElementCollection)base[""]; }
			set { base[""] = value; }
		}

		#region IConfigManagement Members
		public void Set(IConfigObject configurationObject)
		{
			if (null == configurationObject)
				throw new ArgumentNullException("configurationObject");
			// A WorkflowAdaptors is required here. A null NFuseWorkflowAdaptors inside it is then
			// rejected by the collection's Set with ArgumentNullException.
			var adaptors = configurationObject as WorkflowAdaptors;
			if (null == adaptors)
				throw new NullReferenceException("NFuseWorkflowAdaptors");
			this.Adaptors.Set(adaptors.NFuseWorkflowAdaptors);
		}
		public IConfigObject Get()
		{
			var adaptors = new WorkflowAdaptors();
			adaptors.NFuseWorkflowAdaptors = this.Adaptors.Get() as NFuseWorkflowAdaptors;
			return adaptors;
		}
		#endregion

		#region IConfigManagementSection Members
		/// <summary>
		/// This is the name under which the section is registered in the configuration file.
		/// </summary>
		public string SectionName { get { return this.SectionInformation.Name; } }
		#endregion
	}
}
