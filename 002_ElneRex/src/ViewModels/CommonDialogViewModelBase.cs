using System.Threading.Tasks;
using System.Windows.Input;
using Fenberia.Controls.Infrastructure;

namespace ElneRex.ViewModels
{
	/// <summary>
	/// Base class for common (Ok/Cancel) scenarios for CommonDialog view models.
	/// </summary>
	public class CommonDialogViewModelBase : DialogViewModelBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CommonDialogViewModelBase"/> class.
		/// </summary>
		public CommonDialogViewModelBase()
		{
			// The delegates bind to virtual methods, so overrides in derived classes decide what
			// OK and Cancel do and when they are enabled.
			this.OkCommand = new AsyncRelayCommand(this.Ok, this.CanOk);
			this.CancelCommand = new AsyncRelayCommand(this.Cancel, this.CanCancel);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CommonDialogViewModelBase"/> class.
		/// </summary>
		public CommonDialogViewModelBase(ICommand okCommand)
		{
			// Here CancelCommand stays null, and the supplied command replaces Ok, so overrides of
			// Ok run only if that command calls them.
			this.OkCommand = okCommand;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CommonDialogViewModelBase"/> class.
		/// </summary>
		public CommonDialogViewModelBase(ICommand okCommand, ICommand cancelCommand)
		{
			this.OkCommand = okCommand;
			this.CancelCommand = cancelCommand;
		}



		/// <summary>
		/// Defines the Ok command.
		/// </summary>
		public ICommand OkCommand { get; }
		
		/// <summary>
		/// Defines the Cancel command.
		/// </summary>
		public ICommand CancelCommand { get; }



		/// <summary>
		/// The Ok command.
		/// </summary>
		protected virtual Task Ok()
		{
			// A true result closes the dialog as accepted.
			base.DialogResult = true;
			return Task.CompletedTask;
		}

		/// <summary>
		/// The Cancel command.
		/// </summary>
		protected virtual Task Cancel()
		{
			base.DialogResult = false;
			return Task.CompletedTask;
		}

		/// <summary>
		/// The CanOk condition.
		/// </summary>
		protected virtual bool CanOk()
		{
			return true;
		}

		/// <summary>
		/// The CanCancel condition.
		/// </summary>
		protected virtual bool CanCancel()
		{
			return true;
		}
	}
}
