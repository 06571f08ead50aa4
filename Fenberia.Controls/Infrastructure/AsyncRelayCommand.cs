using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Fenberia.Controls.Infrastructure
{
    /// <summary>
    /// Command that runs an async delegate; CanExecute asks the optional condition, re-queried by
    /// WPF's CommandManager.
    /// </summary>
    public class AsyncRelayCommand : ICommand
    {
        private readonly Func<Task> execute;
        private readonly Func<bool> canExecute;

        public AsyncRelayCommand(Func<Task> execute, Func<bool> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute();
        }

        public async void Execute(object parameter)
        {
            await ExecuteAsync();
        }

        public Task ExecuteAsync()
        {
            return CanExecute(null) ? execute() : Task.CompletedTask;
        }
    }

    /// <summary>
    /// AsyncRelayCommand whose delegate takes the command parameter (default of T when the
    /// parameter is not a T).
    /// </summary>
    public class AsyncRelayCommand<T> : ICommand
    {
        private readonly Func<T, Task> execute;
        private readonly Func<T, bool> canExecute;

        public AsyncRelayCommand(Func<T, Task> execute, Func<T, bool> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter is T p ? p : default(T));
        }

        public async void Execute(object parameter)
        {
            await ExecuteAsync(parameter is T p ? p : default(T));
        }

        public Task ExecuteAsync(T parameter)
        {
            return canExecute == null || canExecute(parameter) ? execute(parameter) : Task.CompletedTask;
        }
    }
}
