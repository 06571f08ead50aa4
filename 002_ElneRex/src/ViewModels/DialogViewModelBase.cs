using Fenberia.Controls.Infrastructure;
using MvvmDialogs;



namespace ElneRex.ViewModels
{
	/// <summary>
	/// Base class for MvvmDialogs dialog view models.
	/// </summary>
	public class DialogViewModelBase : AppViewModelBase, IModalDialogViewModel
	{
		private bool? dialogResult;
		private string title;



		/// <summary>
		/// Initializes a new instance of the <see cref="DialogViewModelBase"/> class.
		/// </summary>
		public DialogViewModelBase()
		{

		}



		/// <summary>
		/// Defines the result of a modal dialog.
		/// </summary>
		public virtual bool? DialogResult
		{
			get { return this.dialogResult; }
			// Only derived view models can set the result.
			protected set
			{
				// Set notifies only on a change, so repeating the same result raises nothing.
				bool rv = this.Set(() => this.DialogResult, ref this.dialogResult, value);
			}
		}

		/// <summary>
		/// Defines the title of a window.
		/// </summary>
		public string Title
		{
			get { return this.title; }
			set { this.Set(() => this.Title, ref this.title, value); }
		}


	}
}
