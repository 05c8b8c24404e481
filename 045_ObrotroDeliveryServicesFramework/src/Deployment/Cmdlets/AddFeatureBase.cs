using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Management.Automation;
using System.Reflection;
using System.Diagnostics;

using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.Commands;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Tenant;
using Obrotro.DeliveryServices.Framework.Tenant.Exceptions;
using Obrotro.DeliveryServices.Framework.Properties;

namespace Obrotro.DeliveryServices.Framework.Deployment.Cmdlets
{
	/// <summary>
	/// Base class for AddFeature cmdlets
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "New framework referenced in many components")]
	public abstract class AddFeatureBase : DSCmdletBase
	{
		private string snapInName;
		private string cmdletName;

		/// <summary>
		/// Used to specify an id to assign to the instance created
		/// </summary>
		[Parameter(Mandatory = false)]
		public string RequiredInstanceId { get; set; }

		/// <summary>
		/// Used to specify the tenant GUID for which the feature should be added
		/// </summary>
		[Parameter(Mandatory = false)]
		public string TenantId { get; set; }

		/// <summary>
		/// Retrieve the name of the snapin of the currently executing cmdlet.
		/// </summary>
		protected string SnapIn
		{
			get
			{
				// Cached after the first successful lookup. A null or empty result is looked up
				// again on the next access.
				if (String.IsNullOrEmpty(snapInName))
				{
					if (MyInvocation.MyCommand.Module != null)
					{
						string path = MyInvocation.MyCommand.Module.Path;
						// For a binary module, the snap-in name is read from the first PSSnapIn
						// subclass in the module's assembly, which is instantiated only to get its
						// Name.
						Assembly asm = Assembly.LoadFrom(path);
						// PSSnapIn is Windows PowerShell's own type, absent from PowerShell Standard,
						// so it is matched and read by name.
						Type type = asm.GetTypes().FirstOrDefault(typ => (typ.BaseType != null) && (typ.BaseType.FullName == "System.Management.Automation.PSSnapIn"));
						if (type != null)
						{
							object psSnapIn = Activator.CreateInstance(type);

							snapInName = (string)type.GetProperty("Name").GetValue(psSnapIn, null);
						}
					}
					else
					{
						snapInName = MyInvocation.MyCommand.ModuleName;
					}
				}

				return snapInName;
			}
		}

		/// <summary>
		/// Retrieve the name of the CMDLET as <![CDATA[verb-noun]]>
		/// </summary>
		protected string CmdletName
		{
			get
			{
				if (String.IsNullOrEmpty(cmdletName))
				{
					// Requires a CmdletAttribute on the concrete class or one of its bases;
					// otherwise indexing [0] throws.
					CmdletAttribute attr = (CmdletAttribute)(GetType().GetCustomAttributes(typeof(CmdletAttribute), true)[0]);

					cmdletName = String.Format("{0}-{1}", attr.VerbName, attr.NounName);
				}

				return cmdletName;
			}
		}

		/// <summary>
		/// Create a new feature instance
		/// </summary>
		/// <param name="featureClass">The feature class type which to create an instance of</param>
		/// <param name="parent">The parent of the feature instance to be created</param>
		/// <param name="data">Any custom data to persist</param>
		/// <returns>Feature instance created</returns>
		protected virtual IFeatureInstance CreateInstance(FeatureClass featureClass, IFeatureInstance parent, Dictionary<string, string> data)
		{
			// The read-only data starts empty but is still required to be non-null by the overload
			// below.
			Dictionary<string, string> readOnly = new Dictionary<string, string>();
			return CreateInstance(featureClass, parent, data, readOnly);
		}

		/// <summary>
		/// Create a new feature instance
		/// </summary>
		/// <param name="featureClass">The feature class type which to create an instance of</param>
		/// <param name="parent">The parent of the feature instance to be created</param>
		/// <param name="data">Any custom data to persist</param>
		/// <param name="readOnly">Persisted read only data.</param>
		/// <returns>Feature instance created</returns>
		protected virtual IFeatureInstance CreateInstance(FeatureClass featureClass, IFeatureInstance parent, Dictionary<string, string> data, Dictionary<string, string> readOnly)
		{
			if (featureClass == null)
			{
				throw new ArgumentNullException("featureClass");
			}
			if (readOnly == null)
			{
				throw new ArgumentNullException("readOnly");
			}

			IFrameworkController frameworkController = DSRegistry.GetRegistry().FrameworkController;

			// The tenant is resolved and validated before parameters are collected, so an invalid
			// tenant fails before any instance is created.
			Guid tenantId = GetTenantId(frameworkController);
			ReadOnlyDictionary<string, string> parameters = GetCmdletParameters(tenantId);

			// Guid.Empty means no required id was given. A non-GUID string throws FormatException
			// from the Guid constructor.
			Guid requiredInstanceId = Guid.Empty;
			if (!string.IsNullOrEmpty(RequiredInstanceId))
			{
				requiredInstanceId = new Guid(RequiredInstanceId);
			}

			return AddFeature.CreateInstance(frameworkController, featureClass, parent, data, readOnly, parameters, requiredInstanceId, tenantId, CmdletName, SnapIn);
		}

		/// <summary>
		/// Resolves the tenant for the new instance. In multi-tenancy mode TenantId must be
		/// supplied and must be the default tenant or an existing tenant. In single-tenancy mode
		/// only an empty value or the default tenant id is accepted, and the default tenant id is
		/// always returned.
		/// </summary>
		private Guid GetTenantId(IFrameworkController frameworkController)
		{
			Guid tenantId = Guid.Empty;

			if (TenantId != null)
			{
				TraceLine("Overriding tenantId: {0}", TenantId);
				// A TenantId that is not a valid GUID throws FormatException here, before the
				// tenancy mode is checked.
				tenantId = new Guid(TenantId);
			}

			bool isMultipleTenancyMode = frameworkController.IsMultipleTenancyMode;
			if (isMultipleTenancyMode)
			{
				//Verify whether the tenantId has been explicitly specified
				if (TenantId == null)
				{
					throw new PSArgumentNullException("TenantId");
				}

				//Skip tenant GUID validation for default tenant ID.
				if (FrameworkTenant.DefaultTenantId != tenantId)
				{
					//Check whether tenant exists for the given tenant GUID
					ReadonlyFrameworkTenant tenant = frameworkController.Tenants.FirstOrDefault(t => t.Id == tenantId);
					if (tenant == null)
					{
						throw new TenantNotFoundException(String.Format(Resources.TenantNotFoundError, tenantId));
					}
				}
				return tenantId;
			}
			// An explicit empty GUID is treated the same as an omitted TenantId in single-tenancy
			// mode and falls back to the default tenant.
			if (tenantId != Guid.Empty && FrameworkTenant.DefaultTenantId != tenantId)
			{
				throw new TenantNotAllowedException(Resources.TenantNotAllowedError);
			}
			return FrameworkTenant.DefaultTenantId;
		}

		/// <summary>
		/// Generate an instance name for the given feature class
		/// </summary>
		/// <param name="featureClass">The class on which the instance will exist</param>
		/// <returns>A name for the instance</returns>
		protected virtual string GenerateInstanceName(FeatureClass featureClass)
		{
			// The first instance takes the bare class name. Later ones try Name2, Name3 and so on
			// until a free name is found. For example, if "Cache" and "Cache2" already exist, the
			// result is "Cache3".
			string featureName = featureClass.Name;

			IFrameworkController frameworkController = DSRegistry.GetRegistry().FrameworkController;

			int count = frameworkController.GetInstancesOfClass(featureClass.Type).Count;

			if (count > 0)
			{
				int iName = 2;
				while (frameworkController.GetInstance(featureName) != null)
				{
					featureName = String.Format("{0}{1}", featureClass.Name, iName++);
				}
			}

			return featureName;
		}

		/// <summary>
		/// Collects the bound parameters of the current parameter set as name/value strings to
		/// store with the instance. RequiredInstanceId is excluded and null-valued properties are
		/// skipped. TenantId is always present in the result, falling back to the resolved tenant.
		/// </summary>
		private ReadOnlyDictionary<string, string> GetCmdletParameters(Guid tenantId)
		{
			TraceLine("Getting cmdlet parameters");

			Dictionary<string, string> parameters = new Dictionary<string, string>();

			PropertyInfo[] propInfos = GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);

			IEnumerable<PropertyInfo> propToPrint =
				from prop in propInfos
				where prop.IsDefined(typeof(ParameterAttribute), true) &&
					  prop.GetValue(this, null) != null &&
					  prop.Name != "RequiredInstanceId"
				select prop;

			foreach (PropertyInfo propInfo in propToPrint)
			{
				// A failure on one parameter is only traced, so the remaining parameters are still
				// collected and the instance is still created.
				try
				{
					TraceLine("Checking parameter {0}", propInfo.Name);

					ParameterAttribute paramAttr = (ParameterAttribute)(Attribute.GetCustomAttributes(propInfo, typeof(ParameterAttribute))[0]);

					if (IsValidParameter(paramAttr))
					{
						// A parent-instance property is stored under the name given in its
						// attribute, with the parent's Id as the value rather than the object
						// itself.
						if (propInfo.IsDefined(typeof(ParentInstanceIdAttribute), true))
						{
							Attribute[] cusAttrs = Attribute.GetCustomAttributes(propInfo, typeof(ParentInstanceIdAttribute));
							ParentInstanceIdAttribute pAttr = (ParentInstanceIdAttribute)cusAttrs[0];
							IFeatureInstance parent = (IFeatureInstance)propInfo.GetValue(this, null);
							parameters.Add(pAttr.ParameterName, parent.Id.ToString());
						}
						else
						{
							object paramValue = propInfo.GetValue(this, null);

							if (paramValue is SwitchParameter)
							{
								SwitchParameter switchParamValue = (SwitchParameter)paramValue;
								// Only a set switch is recorded, with an empty value; an unset
								// switch is left out entirely.
								if (switchParamValue)
								{
									parameters.Add(propInfo.Name, String.Empty);
								}
							}
							else if (paramValue.ToString() != String.Empty)
							{
								parameters.Add(propInfo.Name, paramValue.ToString());
							}
						}
					}
				}
				catch (Exception e)
				{
					Trace.WriteLine("AddFeatureBase::GetCmdletParameters exception: " + e);
				}
			}

			// Keeps an explicitly bound TenantId as the user typed it; otherwise records the
			// resolved tenant GUID.
			if (!parameters.ContainsKey("TenantId"))
			{
				TraceLine("Adding {0} parameter: {1}", "TenantId", tenantId);
				parameters.Add("TenantId", tenantId.ToString());
			}

			TraceLine("Done checking parameters");

			return new ReadOnlyDictionary<string, string>(parameters);
		}

		/// <summary>
		/// A parameter applies when its set matches the active set, or when either side is the
		/// all-sets marker.
		/// </summary>
		private bool IsValidParameter(ParameterAttribute paramAttr)
		{
			return ((ParameterSetName == paramAttr.ParameterSetName) || (ParameterSetName == ParameterAttribute.AllParameterSets) || (paramAttr.ParameterSetName == ParameterAttribute.AllParameterSets));
		}
	}

	/// <summary>
	/// Used to specify a parameter name in the cmdlet that contains a feature instance parent id
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class ParentInstanceIdAttribute : Attribute
	{
		/// <summary>
		/// Initialize the ParentInstanceIdAttribute class
		/// </summary>
		/// <param name="name">Name of the parent instance id parameter</param>
		public ParentInstanceIdAttribute(string name)
		{
			ParameterName = name;
		}

		/// <summary>
		/// Gets the parameter name
		/// </summary>
		public string ParameterName { get; private set; }
	}
}
