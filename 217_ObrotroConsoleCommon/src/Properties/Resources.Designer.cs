using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Obrotro.Console.Common.Properties
{
	/// <summary>
	/// A strongly-typed resource class, for looking up localized strings, etc.
	/// </summary>
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[DebuggerNonUserCode]
	public class Resources
	{
		private static ResourceManager resourceMan;
		private static CultureInfo resourceCulture;

		internal Resources()
		{
		}

		/// <summary>
		/// Returns the cached ResourceManager instance used by this class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					var manager = new ResourceManager("Obrotro.Console.Common.Properties.Resources", typeof(Resources).Assembly);
					resourceMan = manager;
				}
				return resourceMan;
			}
		}

		/// <summary>
		/// Overrides the current thread's CurrentUICulture property for all resource lookups using this strongly typed resource class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		/// <summary>
		/// Looks up the localized string for an empty field.
		/// </summary>
		public static string EmptyField
		{
			get
			{
				return ResourceManager.GetString("EmptyField", resourceCulture);
			}
		}

		/// <summary>
		/// Looks up the localized string used to describe an exception.
		/// </summary>
		public static string ExceptionHelper_Exception
		{
			get
			{
				return ResourceManager.GetString("ExceptionHelper_Exception", resourceCulture);
			}
		}

		/// <summary>
		/// Looks up the localized string used to describe an inner exception.
		/// </summary>
		public static string ExceptionHelper_InnerException
		{
			get
			{
				return ResourceManager.GetString("ExceptionHelper_InnerException", resourceCulture);
			}
		}

		/// <summary>
		/// Looks up the localized list separator.
		/// </summary>
		public static string ListSeparator
		{
			get
			{
				return ResourceManager.GetString("ListSeparator", resourceCulture);
			}
		}
	}
}
