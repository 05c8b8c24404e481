/*
 * Declares only contracts, with no behaviour of its own: two message box provider interfaces, a
 * progress message box view model, an ordered list item, a wizard page view model, and two enums.
 * IMessageBoxProvider inherits every member of ISimpleMessageBoxProvider and adds overloads that
 * also take an MMC NamespaceSnapInBase, so code holding the wider interface can call either form.
 * The progress and wizard view models expose state for binding, and the wizard one inherits
 * INotifyPropertyChanged so its properties can raise change notifications. NavigateTo and
 * IgnoreCategory are plain enums whose member values are implicit.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox
{
	/// <summary>
	/// Callers typed against ISimpleMessageBoxProvider can be handed an IMessageBoxProvider, since
	/// every simple overload is inherited; most additions here repeat those shapes with a trailing
	/// snapIn parameter.
	/// </summary>
	public interface IMessageBoxProvider : Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.ISimpleMessageBoxProvider
	{

		void Show(string message, Microsoft.ManagementConsole.NamespaceSnapInBase snapIn);
		Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxResult Show(string message, string windowTitle, Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxButton button, Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxIcon icon, Microsoft.ManagementConsole.NamespaceSnapInBase snapIn);
		Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxResult Show(string message, string windowTitle, Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxButton button, string okText, Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxIcon icon, Microsoft.ManagementConsole.NamespaceSnapInBase snapIn);
		Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxResult Show(string title, string message, string windowTitle, Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxButton button, Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxIcon icon, Microsoft.ManagementConsole.NamespaceSnapInBase snapIn);
		Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxResult Show(string title, string message, string windowTitle, Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxButton button, string okText, Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxIcon icon, Microsoft.ManagementConsole.NamespaceSnapInBase snapIn);
		/// <summary>
		/// The only overload on either provider interface that accepts both okText and cancelText;
		/// the simple interface offers no cancelText variant.
		/// </summary>
		Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxResult Show(string title, string message, string windowTitle, Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxButton button, string okText, string cancelText, Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxIcon icon, Microsoft.ManagementConsole.NamespaceSnapInBase snapIn);
		/// <summary>
		/// ShowError takes the exception object itself alongside the message text, both here and in
		/// the simple form.
		/// </summary>
		void ShowError(string message, System.Exception exception, Microsoft.ManagementConsole.NamespaceSnapInBase snapIn);
		void ShowWarning(string message, Microsoft.ManagementConsole.NamespaceSnapInBase snapIn);
		/// <summary>
		/// The two ShowProgressBar overloads exist only on this interface, not the simple one, and
		/// differ solely by the snapIn argument; the Action parameter returns no value.
		/// </summary>
		void ShowProgressBar(string progressMessage, System.Action action);
		void ShowProgressBar(string progressMessage, Microsoft.ManagementConsole.NamespaceSnapInBase snapIn, System.Action action);
	}
}
namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox
{
	public interface ISimpleMessageBoxProvider
	{

		void Show(string message);
		Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxResult Show(string message, string windowTitle, Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxButton button, Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxIcon icon);
		Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxResult Show(string message, string windowTitle, Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxButton button, string okText, Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxIcon icon);
		Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxResult Show(string title, string message, string windowTitle, Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxButton button, Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxIcon icon);
		Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxResult Show(string title, string message, string windowTitle, Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxButton button, string okText, Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.CustomMessageBoxIcon icon);
		void ShowError(string message, System.Exception exception);
		void ShowWarning(string message);
	}
}
namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ProgressMessageBox
{
	using System;
	
	
	
	
	
	using Obrotro.DeliveryServices.Admin.Presentation.Controls;
	
	/// <summary>
	/// Every property is both readable and writable, so whatever holds the view model sets
	/// progress, completion and error state directly through this interface.
	/// </summary>
	public interface IProgressMessageBoxViewModel
	{

		bool ShowHeaderContent
		{
			get;
			set;
		}

		bool ShowFooterContent
		{
			get;
			set;
		}

		bool InProgress
		{
			get;
			set;
		}

		bool IsCompleted
		{
			get;
			set;
		}

		string InProgressMessage
		{
			get;
			set;
		}

		string CompletedTitle
		{
			get;
			set;
		}

		string CompletedMessage
		{
			get;
			set;
		}

		/// <summary>
		/// Icon here resolves to the type in the imported Presentation.Controls namespace, since
		/// System.Drawing is not imported.
		/// </summary>
		Icon CompletedIcon
		{
			get;
			set;
		}

		string ErrorMessage
		{
			get;
			set;
		}

		/// <summary>
		/// Typed as a plain int; the interface itself sets no range, so any bounds are left to
		/// implementations.
		/// </summary>
		int ProgressPercent
		{
			get;
			set;
		}

		bool IsIndeterminate
		{
			get;
			set;
		}
	}
}
namespace Obrotro.DeliveryServices.Admin.Presentation.Interfaces
{
	using System;
	
	
	
	
	
	
	/// <summary>
	/// All three members are read-only, so placement data can be read but not changed through this
	/// interface.
	/// </summary>
	public interface IOrderedListItem
	{

		string Id
		{
			get;
		}

		string InsertRelativeToId
		{
			get;
		}

		bool InsertBefore
		{
			get;
		}
	}
}
namespace Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard
{
	using System;
	
	
	using System.ComponentModel;
	
	
	
	using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments;
	
	/// <summary>
	/// Inherits INotifyPropertyChanged, so bound views rely on implementers raising PropertyChanged
	/// when these get-only values change.
	/// </summary>
	public interface IWizardViewModel : System.ComponentModel.INotifyPropertyChanged
	{

		/// <summary>
		/// Completed uses a plain EventHandler with no payload, while Errored carries
		/// WizardErrorEventArgs from the EventArguments namespace.
		/// </summary>
		event EventHandler Completed;

		event EventHandler<WizardErrorEventArgs> Errored;

		bool HasAllData
		{
			get;
		}

		bool ShowBack
		{
			get;
		}

		bool CanGoBack
		{
			get;
		}

		bool CanCancel
		{
			get;
		}

		bool CanFinish
		{
			get;
		}

		bool CanCreate
		{
			get;
		}

		bool CanApply
		{
			get;
		}

		bool IsValid
		{
			get;
		}

		string InvalidReason
		{
			get;
		}

		void OnShow();
		/// <summary>
		/// IsValid and InvalidReason expose no setters; this parameterless method is the member
		/// through which callers can ask an implementation to refresh them.
		/// </summary>
		void UpdateIsValidFlags();
		bool IsBusy
		{
			get;
		}

		string DisplayName
		{
			get;
		}

		string TitleText
		{
			get;
		}

		string DescriptionText
		{
			get;
		}

		/// <summary>
		/// IsCurrentPage and IsCompletedPage are the only settable members, so page state is pushed
		/// in from outside while every other value is supplied by the implementation.
		/// </summary>
		bool IsCurrentPage
		{
			get;
			set;
		}

		bool IsCompletedPage
		{
			get;
			set;
		}

		string NextText
		{
			get;
		}

		string CreateText
		{
			get;
		}

		bool IsVisible
		{
			get;
		}
	}
}
namespace Obrotro.DeliveryServices.Admin.Presentation.TestAttributes
{
	using System;
	
	
	
	/// <summary>Define the list of test ignore categories</summary>
	public enum IgnoreCategory
	{

		/// <summary>Do not run any tests on this object</summary>
		IgnoreCompletely,

		/// <summary>Don't run tests related to window resizable</summary>
		ResizableDialog,

		/// <summary>Don't run tests related to accept button</summary>
		AcceptButton,

		/// <summary>Don't run tests related to tabindex</summary>
		TabOrder,

		/// <summary>Don't run tests related to accessible/default name</summary>
		AccessibleName,

		/// <summary>Don't run tests related to close button</summary>
		CloseButton,

		/// <summary>Don't run tests related to defined hotkey</summary>
		HotKey,

		/// <summary>Don't run tests related to button's defined hotkey</summary>
		ButtonHotKey
	}
}
namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels
{
	/// <summary>
    /// Used by the ViewModel to tell any listeners (namely the view) where to navigate to
    /// </summary>
	public enum NavigateTo
	{
		/// <summary>
		/// Members have implicit values starting at zero, so Next is the default value of an
		/// uninitialised NavigateTo.
		/// </summary>
		Next,
		Previous,
		Summary,
		Error
	}
}
