/*
 * Abstract base for launcher view models. It holds a busy flag that raises change notification, a
 * loaded flag kept in step with the view's Loaded and Unloaded commands, and a view reference used
 * to close that view. Subclasses override the empty OnLoaded, OnUnloaded and OnCultureInfoChanged
 * hooks. The culture hook receives CultureInfo messages from construction until Cleanup
 * unregisters it.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using ElneRex.Views;

namespace ElneRex.ViewModels
{
    public abstract class LauncherViewModelBase : AppViewModelBase
    {
        private bool _isBusy;

        private ICommand _LoadedCommand;

        private ICommand _UnloadedCommand;

        /// <summary>
        /// CloseView does nothing while this is null.
        /// </summary>
        private IViewOfViewModel _view;

        private bool _isLoaded;

        public IViewOfViewModel View
        {
            get
            {
                return this._view;
            }
            set
            {
                this._view = value;
            }
        }

        public bool IsBusy
        {
            get
            {
                return this._isBusy;
            }
            set
            {
                // Set raises a property-changed notification only when the new value differs from
                // the stored one.
                base.Set(() => IsBusy, ref this._isBusy, value );
            }
        }

        public bool IsLoaded
        {
            get
            {
                return this._isLoaded;
            }
            set
            {
                // Unlike IsBusy, this setter raises no change notification, so bindings are not
                // told when IsLoaded changes.
                this._isLoaded = value;
            }
        }

        public ICommand LoadedCommand
        {
            get
            {
                // The command is created on first access and then reused. The flag is set before
                // OnLoaded runs, so overrides already see IsLoaded as true.
                return this._LoadedCommand ?? (this._LoadedCommand = new RelayCommand(delegate 
                {
                    this._isLoaded = true;
                    this.OnLoaded();
                }));
            }
        }

        public ICommand UnloadedCommand
        {
            get
            {
                return this._UnloadedCommand ?? (this._UnloadedCommand = new RelayCommand(delegate 
                {
                    // The flag is cleared before OnUnloaded runs, so the hook already sees
                    // IsLoaded as false.
                    this._isLoaded = false;
                    this.OnUnloaded();
                }));
            }
        }

        protected LauncherViewModelBase()
        {

            // Registration is keyed by this instance, so each view model gets culture messages
            // from the shared messenger until Cleanup runs.
            base.MessengerInstance.Register<System.Globalization.CultureInfo>(this, new Action<System.Globalization.CultureInfo>(this.OnCultureInfoChanged));
        }

        public override void Cleanup()
        {
            // Removes the registration made in the constructor, using the same recipient and
            // message type.
            base.MessengerInstance.Unregister<System.Globalization.CultureInfo>(this, new Action<System.Globalization.CultureInfo>(this.OnCultureInfoChanged));
        }

        protected virtual void OnCultureInfoChanged(System.Globalization.CultureInfo obj)
        {
        }

        protected virtual void OnLoaded()
        {
        }

        protected virtual void OnUnloaded()
        {
        }

        public void CloseView()
        {
            if (this.View == null)
            {
                return;
            }
            this.View.Close();
        }
    }
}
