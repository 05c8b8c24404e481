/*
 * Maps workflow adaptor entries between the .NET configuration system and the model types
 * NFuseWorkflowAdaptor and NFuseWorkflowAdaptors. Each element converts one adaptor through Set
 * and Get. The collection rebuilds itself element by element from a model list and builds a list
 * back from its entries in the same way, looking entries up by name.
 */
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.StoreFront.Model.Workflow;
using Obrotro.StoreFrontConfiguration.Interfaces;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Linq;

namespace Obrotro.DeliveryServices.Workflow.NFuse.Configuration
{
	public class NFuseWorkflowAdaptorElement : ConfigurationElement, IConfigManagement
	{
		public const string NameAttributeName = "name";
		public const string PriorityAttributeName = "priority";

		/// <summary>
		/// Name is the key the collection indexes by. An element created in code holds "_" until
		/// Set assigns a name.
		/// </summary>
		[ConfigurationProperty(NameAttributeName, DefaultValue = "_", IsKey = true, IsRequired = true), PathNameProperty]
		public string Name
		{
			get { return (string)base[NameAttributeName]; }
			set { base[NameAttributeName] = value; }
		}

		[ConfigurationProperty(PriorityAttributeName, DefaultValue = 0, IsRequired = false)]
		public int Priority
		{
			get { return (int)base[PriorityAttributeName]; }
			set { base[PriorityAttributeName] = value; }
		}

		#region IConfigManagement Members
		public void Set(IConfigObject configurationObject)
		{
			if (null == configurationObject)
				throw new ArgumentNullException("configurationObject");
			// Any IConfigObject that is not an NFuseWorkflowAdaptor fails this cast and is
			// reported as a NullReferenceException, not as an argument error.
			var adaptor = configurationObject as NFuseWorkflowAdaptor;
			if (null == adaptor)
				throw new NullReferenceException("NFuseWorkflowAdaptor");
			// Only Name is copied here and in Get, so Priority keeps whatever value the element
			// already had.
			this.Name = adaptor.Name;
		}
		public IConfigObject Get()
		{
			return new NFuseWorkflowAdaptor()
			{
				Name = this.Name
			};
		}
		#endregion
	}

	[ConfigurationCollection(typeof (NFuseWorkflowAdaptorElement))]
	public class NFuseWorkflowAdaptorElementCollection : Obrotro.DeliveryServices.Configuration.Abstractions.ConfigurationElementCollection<string, NFuseWorkflowAdaptorElement>, IConfigManagement
	{
		new public NFuseWorkflowAdaptorElement this[string key] { get { return (NFuseWorkflowAdaptorElement)BaseGet(key); } }

		#region IConfigManagement Members
		public void Set(IConfigObject configurationObject)
		{
			if (null == configurationObject)
				throw new ArgumentNullException("configurationObject");
			var adaptors = configurationObject as NFuseWorkflowAdaptors;
			if (null == adaptors)
				throw new NullReferenceException("NFuseWorkflowAdaptors");
			// Clearing first makes Set a full replace, so afterwards the collection holds only the
			// elements built from the adaptors passed in.
			Clear();
			foreach (NFuseWorkflowAdaptor adaptor in adaptors)
			{
				var instance = new NFuseWorkflowAdaptorElement();
				instance.Set(adaptor);
				Add(instance);
			}
		}
		public IConfigObject Get()
		{
			var adaptors = new NFuseWorkflowAdaptors();
			// Each entry converts itself, so the returned list holds new NFuseWorkflowAdaptor
			// objects that carry only their names.
			this.Entries().ToList().ForEach(ent => adaptors.Add((NFuseWorkflowAdaptor)ent.Get()));
			return adaptors;
		}
		#endregion
	}
}
