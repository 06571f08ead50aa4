/*
 * Backs a dialog that lists saved login ids and hands the chosen one back through the MvvmLight
 * default messenger instead of returning a value. The list is loaded from AccountManager when
 * LoadedCommand runs. A mouse press, EnterCommand or deleting the last id each sends a CommonData
 * message first and then the CLOSING_WINDOW constant, so a listener gets the data before the close
 * request. The SkipSelectionChange flag is the state shared between the mouse press and
 * selection-change handlers.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Fenberia.Data.Models;
using Fenberia.Data.Models.Login;
using ElneRex.Helpers;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace ElneRex.ViewModels
{
    public class SelectLoginIdDialogViewModel : WindowViewModelBase
    {
        public SelectLoginIdDialogViewModel()
        {
            // In the designer only three sample ids are shown and no commands are built, so
            // command bindings stay null there.
            if (IsInDesignModeStatic)
            {
                SavedIds = new List<SavedUserId>()
                {
                    new SavedUserId(){ UserId = "SavedUserId1", Password = "password1" },
                    new SavedUserId(){ UserId = "SavedUserId2", Password = "password1" },
                    new SavedUserId(){ UserId = "SavedUserId3", Password = "password1" },
                };
            }
            else
            {
                this.InitializeCommand();
            }
        }

        private IList<SavedUserId> savedIds;
        private SavedUserId selectedId;
        /// <summary>
        /// Set only by a mouse press, which lets a selection be sent; it is cleared again once one
        /// is sent.
        /// </summary>
        private bool SkipSelectionChange = false;
        private SignInWindowViewModel _SignInWindowViewModel;

        public SignInWindowViewModel SignInWindowViewModel
        {
            get => this._SignInWindowViewModel;
            set => this.Set<SignInWindowViewModel>(() => this.SignInWindowViewModel, ref this._SignInWindowViewModel, value);
        }

        public ICommand LoadedCommand { get; set; }

        public IList<SavedUserId> SavedIds
        {
            get => savedIds;
            // The true argument makes MvvmLight also broadcast a PropertyChangedMessage through
            // the messenger, besides raising PropertyChanged.
            set => this.Set(nameof(SavedIds), ref savedIds, value, true);
        }

        public SavedUserId SelectedId
        {
            get => selectedId;
            set => this.Set(nameof(SelectedId), ref selectedId, value, true);
        }

        public ICommand DeleteIdCommand { get; set; }

        public ICommand SelectionChangedCommand { get; set; }

        public ICommand EnterCommand { get; set; }

        public ICommand PreviewMouseLeftDownCommand { get; set; }

        public override void ExecuteWindowKeyDownCommand(object obj)
        {
            var e = obj as System.Windows.Input.KeyEventArgs;
            if (e == null)
            {
                return;
            }

            var key = e.Key;
            // Only a pressed Enter acts here, and it only closes the window without sending any
            // selection message.
            if (e.IsDown)
            {
                if (key == Key.Enter)
                {
                    Messenger.Default.Send(Constants.CLOSING_WINDOW);
                    e.Handled = true;
                }
            }
        }

        private void InitializeCommand()
        {
            // Starting false means a SelectionChangedCommand that comes before any mouse press is
            // ignored.
            this.SkipSelectionChange = false;
            this.SelectionChangedCommand = new RelayCommand<object>(this.ExecuteSelectionChangeCommand);
            this.EnterCommand = new RelayCommand(this.ExecuteConfirmCommand);
            this.DeleteIdCommand = new RelayCommand<object>(this.ExecuteDeleteIdCommand);
            this.LoadedCommand = new RelayCommand(this.ExecuteLoadedCommand);
            this.PreviewMouseLeftDownCommand = new RelayCommand(this.ExecutePreviewMouseLeftDownCommand);
        }

        private void ExecutePreviewMouseLeftDownCommand()
        {
            // Runs the selection handler at once with the current SelectedId, and that handler
            // ignores the Domain argument. If nothing is selected yet, the handler returns early
            // and the flag stays true, so the next SelectionChangedCommand sends that selection
            // and closes.
            this.SkipSelectionChange = true;
            this.ExecuteSelectionChangeCommand(MessageValues.Domain);
        }

        private void ExecuteSelectionChangeCommand(object d)
        {
            // Nothing happens without a selected id, or when no mouse press has set the flag.
            if (this.SelectedId == null || !SkipSelectionChange)
            {
                return;
            }
            var msgr = Messenger.Default;
            var msg = new CommonData();
            msg.Message = MessageValues.SetAccountDropDownLeaveCommand;
            // The receiver finds the chosen id under the key "SavedUserId".
            msg[nameof(SavedUserId)] = this.SelectedId;

            msgr.Send(msg);
            this.SkipSelectionChange = false;
            Messenger.Default.Send(Constants.CLOSING_WINDOW);
        }

        public virtual void SetParam(object parameter)
        {
            // Any other parameter, including null, leaves the current SignInWindowViewModel
            // unchanged.
            if (parameter is SignInWindowViewModel)
            {
                SignInWindowViewModel viewModel = parameter as SignInWindowViewModel;
                this.SignInWindowViewModel = viewModel;
            }
        }

        private void ExecuteConfirmCommand()
        {
            var msgr = Messenger.Default;
            var msg = new CommonData();

            msg.Message = MessageValues.SetAccountDropDownLeaveCommand;
            // Unlike the selection path, this sends SelectedId even when it is null.
            msg[nameof(SavedUserId)] = this.SelectedId;
            msgr.Send(msg);
            Messenger.Default.Send(Constants.CLOSING_WINDOW);
        }

        private void ExecuteDeleteIdCommand(object d)
        {
            var id = d as SavedUserId;
            if (id == null)
            {
                return;
            }
            // The id is deleted by its AccessTokenOrAccountKey. If AccountManager reports failure,
            // the list is left as it is and the dialog stays open.
            if (!AccountManager.DeleteAccount(id.AccessTokenOrAccountKey))
            {
                return;
            }
            // The whole list is reloaded from AccountManager, replacing the collection the view is
            // bound to.
            SavedIds = AccountManager.GetSavedAccountIds();
            // While ids remain the dialog stays open. Once the last one is gone, the sign-in
            // window is told the list is empty and the dialog closes.
            if (SavedIds.Any())
            {
                return;
            }
            var msgr = Messenger.Default;
            var msg = new CommonData();

            msg.Message = MessageValues.SavedIdListEmpty;
            msgr.Send(msg);
            Messenger.Default.Send(Constants.CLOSING_WINDOW);
        }

        private void ExecuteLoadedCommand()
        {
            // The list is filled only when the view reports it has loaded, not in the constructor.
            this.SavedIds = AccountManager.GetSavedAccountIds();
        }

        /// <summary>The messages (CommonData.Message) this dialog sends the sign-in window.</summary>
        private static class MessageValues
        {
            /// <summary>
            /// Used only as the argument the mouse press handler passes, which the selection
            /// handler ignores.
            /// </summary>
            internal const string Domain = nameof(Domain);
            internal const string SetAccountDropDownLeaveCommand = nameof(SetAccountDropDownLeaveCommand);
            internal const string SavedIdListEmpty = nameof(SavedIdListEmpty);
        }
    }
}
