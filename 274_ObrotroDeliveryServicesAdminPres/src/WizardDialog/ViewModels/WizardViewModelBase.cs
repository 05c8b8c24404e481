using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels
{
	/// <summary>
	/// the wizard data model for the site creation data
	/// </summary>
	public abstract class WizardViewModelBase : IDisposable
	{
		#region Private Data Members
		private bool disposed;
		/// <summary>
		/// This holds the page view models by key and owns them: all stored values are disposed
		/// with this object.
		/// </summary>
		private readonly Dictionary <string, IDisposable> viewModels;
		#endregion

		#region Protected Methods
		
		/// <summary>
		/// Initializes a new instance of the <see cref="WizardViewModelBase"/> class.
		/// 
		/// This is protected so that it can only be subclassed
		/// </summary>
		protected WizardViewModelBase()
		{
			viewModels = new Dictionary<string, IDisposable>();
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the wizard identifier.
		/// </summary>
		/// <value>The wizard identifier.</value>
		public string WizardId { get; protected set; }
		
		/// <summary>
		/// Gets or sets the review settings model.
		/// </summary>
		/// <value>The review settings model.</value>
		public ReviewSettingsViewModelBase ReviewSettings
		{
			// Returns null when the key was never set or holds a different type.
			get { return GetViewModel <ReviewSettingsViewModelBase>("ReviewSettings"); }
			set { SetViewModel("ReviewSettings", value); }
		}

		/// <summary>
		/// Gets or sets the creating view model.
		/// </summary>
		/// <value>The creating view model.</value>
		public CreatingViewModel Creating
		{
			get { return GetViewModel <CreatingViewModel>("Creating"); }
			set { SetViewModel("Creating", value); }
		}

		/// <summary>
		/// Gets or sets the summary view model.
		/// </summary>
		/// <value>The summary view model.</value>
		public SummaryViewModelBase Summary
		{
			get { return GetViewModel <SummaryViewModelBase>("Summary"); }
			set { SetViewModel("Summary", value); }
		}

		/// <summary>
		/// Gets or sets the error view model.
		/// </summary>
		/// <value>The error view model.</value>
		public ErrorViewModel Error
		{
			get { return GetViewModel <ErrorViewModel>("Error"); }
			set { SetViewModel("Error", value); }
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Gets the view model associated with the key.  Or null if not found
		/// </summary>
		/// <param name="viewModelKey">the key.</param>
		/// <returns></returns>
		/// <exception cref="ArgumentOutOfRangeException">If key is null</exception>
		protected T GetViewModel <T>(string viewModelKey) where T : class
		{
			if (string.IsNullOrEmpty(viewModelKey))
			{
				// A null or empty key throws ArgumentOutOfRangeException, not
				// ArgumentNullException.
				throw new ArgumentOutOfRangeException("viewModelKey");
			}

			return viewModels.ContainsKey(viewModelKey) ? viewModels[viewModelKey] as T : null;
		}

		/// <summary>
		/// Sets the view model.
		/// </summary>
		/// <param name="viewModelKey">The key.</param>
		/// <param name="viewModel">The view model.</param>
		/// <exception cref="ArgumentOutOfRangeException">If the key is null.</exception>
		/// <exception cref="ArgumentNullException">If <paramref name="viewModel"/> is null.</exception>
		protected void SetViewModel(string viewModelKey, IDisposable viewModel)
		{
			if (string.IsNullOrEmpty(viewModelKey))
			{
				throw new ArgumentOutOfRangeException("viewModelKey");
			}

			if (viewModel == null)
			{
				throw new ArgumentNullException("viewModel");
			}

			// Setting a key again replaces the entry; only the value stored at dispose time is
			// disposed.
			viewModels[viewModelKey] = viewModel;
		}
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Performs application-defined tasks associated with freeing,
		/// releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Releases resources held by the object.
		/// </summary>
		/// <param name="disposing">if set to <c>true</c> [disposing].</param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The guard makes a second Dispose skip the stored view models.
				if (!disposed)
				{
					foreach (var viewModel in viewModels.Values)
					{
						viewModel.Dispose();
					}
				}
				disposed = true;
			}
		}
		#endregion
	}
}
