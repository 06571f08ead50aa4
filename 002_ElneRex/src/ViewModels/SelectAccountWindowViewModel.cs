/*
 * View model for a window that lists remembered account ids and lets the user pick, confirm or
 * delete one. Picking or confirming sends a CommonData message addressed to the sign-in page with
 * the chosen id, then a close-window message. Commands are wired only outside design mode; in the
 * designer three sample ids fill the list and the commands stay null. The synced flag ties a send
 * to a left mouse press, so selection changes alone send nothing. Deleting the last remaining id
 * sends the sign-in page message without an id and closes the window.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using Fenberia.Data.Models;
using GalaSoft.MvvmLight.CommandWpf;
using Fenberia.Data.Models.Login;
using ElneRex.Helpers;

namespace ElneRex.ViewModels
{
    public class SelectAccountWindowViewModel : WindowViewModelBase
    {
        public SelectAccountWindowViewModel() : base()
        {
            // In the designer no AccountManager call or command wiring happens, so the list needs
            // sample data to render.
            var test = IsInDesignModeStatic;
            if (test)
            {
                this.SavedIds = new List<SavedUserId>() {  
                    new SavedUserId
                    {
                        userId = "SavedUserId1",
                        accountType = (int) AccountType.Formula
                    },
                    new SavedUserId
                    {
                        userId = "SavedUserId2",
                        accountType = (int) AccountType.Formula
                    },
                    new SavedUserId
                    {
                        userId = "SavedUserId3",
                        accountType = (int) AccountType.Formula
                    },
                };
            }
            else
            {
                SetupEvents();
            }
        }

        private SignInWindowViewModel signInWindowViewModel;
        public SignInWindowViewModel SignInWindowViewModel { get => signInWindowViewModel; set => Set(() => SignInWindowViewModel, ref signInWindowViewModel, value); }
        public ICommand LoadedCommand { get; set; }

        private IList<SavedUserId> savedIds;
        public IList<SavedUserId> SavedIds
        {
            get => savedIds;
            // The true argument makes MvvmLight's Set also broadcast a property-changed message
            // through the messenger besides raising PropertyChanged.
            set => Set(nameof(SavedIds), ref savedIds, value, true);
        }

        private SavedUserId selectedId;
        public SavedUserId SelectedId
        {
            get => selectedId;
            set => Set(nameof(SelectedId), ref selectedId, value, true);
        }
        public ICommand DeleteIdCommand { get; set; }
        public ICommand SelectionChangedCommand { get; set; }
        public ICommand EnterCommand { get; set; }
        public ICommand PreviewMouseLeftDownCommand { get; set; }

        /// <summary>
        /// Only Escape is handled: it closes the window and marks the event handled; other keys and
        /// arguments that are not KeyEventArgs fall through untouched.
        /// </summary>
        public override void ExecuteWindowKeyDownCommand(object obj)
        {
            var arg = obj as KeyEventArgs;

            if (arg == null)
            {
                return;
            }

            var k = arg.Key;
            if (k == Key.Escape)
            {
                Messenger.Default.Send(StaticValues.Command.CloseWindow);
                arg.Handled = true;
            }
        }

        /// <summary>
        /// Set by a left mouse press and cleared after a send, so SelectionChangedCommand only acts
        /// on a change the user made by clicking.
        /// </summary>
        private bool synced = false;

        private void SetupEvents()
        {
            synced = false;

            SelectionChangedCommand = new RelayCommand<object>(this.OnSelectionChanged);
            EnterCommand = new RelayCommand(this.OnEnter);
            DeleteIdCommand = new RelayCommand<object>(this.OnDeleteId);
            LoadedCommand = new RelayCommand(this.OnLoaded);
            PreviewMouseLeftDownCommand = new RelayCommand(this.OnPreviewMouseLeftDown);
        }

        private void OnPreviewMouseLeftDown()
        {
            synced = true;
            // The argument is ignored by OnSelectionChanged. If nothing is selected yet, synced
            // stays true and the next selection change sends instead.
            OnSelectionChanged(null);
        }

        private void OnSelectionChanged(object d)
        {
            if (this.SelectedId == null)
            {
                return;
            }

            // A selection change that no press preceded, such as one made from the keyboard, is
            // ignored here.
            if (!synced)
            {
                return;
            }

            var msg = Messenger.Default;
            var com = new CommonData();

            com[StaticValues.Substance.Page] = StaticValues.Page.SignInWindow;
            com[StaticValues.Substance.SelectAccountWindowViewModel] = this.SelectedId;

            msg.Send(com);

            // Cleared before closing so a later change without a new press cannot send a second
            // time.
            synced = false;
            Messenger.Default.Send(StaticValues.Command.CloseWindow);
        }

        /// <summary>
        /// Stores the parameter only when it is a SignInWindowViewModel; any other value leaves the
        /// property as it was.
        /// </summary>
        public virtual void SetParam(object parameter)
        {
            if (parameter as SignInWindowViewModel != null)
            {
                var signInViewModel = parameter as SignInWindowViewModel;
                this.SignInWindowViewModel = signInViewModel;
            }
        }

        /// <summary>
        /// Unlike a click, Enter checks neither synced nor SelectedId, so a null selection is sent
        /// as it stands.
        /// </summary>
        private void OnEnter()
        {
            var msg = Messenger.Default;
            var com = new CommonData();

            com[StaticValues.Substance.Page] = StaticValues.Page.SignInWindow;
            com[StaticValues.Substance.SelectAccountWindowViewModel] = this.SelectedId;
            msg.Send(com);

            Messenger.Default.Send(StaticValues.Command.CloseWindow);
        }

        private void OnDeleteId(object d)
        {
            var savedId = d as SavedUserId;

            if (savedId == null)
            {
                return;
            }

            // Deletion is keyed by AccessTokenOrAccountKey; when DeleteAccount reports failure the
            // list and window stay as they are.
            if (!AccountManager.DeleteAccount(savedId.AccessTokenOrAccountKey))
            {
                return;
            }

            // The list is reloaded from AccountManager rather than edited in place, so it shows
            // what remains stored.
            SavedIds = AccountManager.GetSavedAccountIds();

            // While any id remains, the window stays open for another choice.
            if (SavedIds != null && SavedIds.Any())
            {
                return;
            }

            {
                // This message carries only the page key, which tells the sign-in page no saved id
                // was chosen.
                var msg = Messenger.Default;
                var com = new CommonData();
                com[StaticValues.Substance.Page] = StaticValues.Page.SignInWindow;
                msg.Send(com);
            }
            Messenger.Default.Send(StaticValues.Command.CloseWindow);
        }

        private void OnLoaded()
        {
            // The saved ids are read when the window loads, not in the constructor.
            SavedIds = AccountManager.GetSavedAccountIds();
        }

        /// <summary>The kind of account the window lists; its name is the window's visual state.</summary>
        public AccountType AccountType { get; set; }

        /// <summary>The index of the sub tab shown first.</summary>
        public int RandomAccountType { get; set; }

        /// <summary>Keys and values of the messages this window sends the sign-in window.</summary>
        private static class StaticValues
        {
            internal static class Command
            {
                internal const string CloseWindow = Constants.CLOSING_WINDOW;
            }

            internal static class Substance
            {
                internal const string Page = nameof(Page);
                /// <summary>
                /// The key's value is the string "SavedUserId", not this constant's own name.
                /// </summary>
                internal const string SelectAccountWindowViewModel = nameof(SavedUserId);
            }

            internal static class Page
            {
                internal const string SignInWindow = ConstHelper.LOGIN_VIEW_NAME;
            }
        }
    }

    /// <summary>The kinds of account a remembered id belongs to.</summary>
    public enum AccountType
    {
        /// <summary>
        /// The only member; the design-time samples store it cast to int.
        /// </summary>
        Formula
    }
}
