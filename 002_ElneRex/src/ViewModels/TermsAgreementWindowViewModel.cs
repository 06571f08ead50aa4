/*
 * View model for a window that shows the terms and personal-information agreement documents and
 * closes on OK, Cancel or Escape. Both documents are loaded from language-specific XAML files when
 * the window loads and are emptied when it unloads. OK and Cancel both only send the
 * closing-window message, but OK can run only while IsTermsAgreement and IsPersonalAgreement are
 * both true.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Fenberia.Data;
using ElneRex.Helpers;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;


using Microsoft.ApplicationInsights.DataContracts;
using System.Windows.Documents;

namespace ElneRex.ViewModels
{
    public class TermsAgreementWindowViewModel : WindowViewModelBase
    {
        private string _DCHyperlinkText;
        private bool _IsOtherDC;
        private bool _IsPersonalAgreement;
        private bool _IsTermsAgreement;
        private FlowDocument _PersonalAgreementDocument;
        private FlowDocument _TermsAgreementDocument;

        public TermsAgreementWindowViewModel()
        {
            // In the designer the commands are left null, so no messaging is wired up.
            if (IsInDesignMode)
                return;

            SetCommand();
        }

        public ICommand OKCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        public bool IsTermsAgreement
        {
            get => _IsTermsAgreement;
            // MvvmLight's Set stores the value and raises PropertyChanged for the property named
            // in the expression.
            set => Set(() => IsTermsAgreement, ref _IsTermsAgreement, value);
        }

        public bool IsPersonalAgreement
        {
            get => _IsPersonalAgreement;
            set => Set(() => IsPersonalAgreement, ref _IsPersonalAgreement, value);
        }

        public bool IsOtherDC
        {
            get => _IsOtherDC;
            set => Set(() => IsOtherDC, ref _IsOtherDC, value);
        }

        public string DCHyperlinkText
        {
            get => _DCHyperlinkText;
            set => Set(() => DCHyperlinkText, ref _DCHyperlinkText, value);
        }

        public FlowDocument TermsAgreementDocument
        {
            get => _TermsAgreementDocument;
            set => Set(() => TermsAgreementDocument, ref _TermsAgreementDocument, value);
        }

        public FlowDocument PersonalAgreementDocument
        {
            get => _PersonalAgreementDocument;
            set => Set(() => PersonalAgreementDocument, ref _PersonalAgreementDocument, value);
        }


        private void SetCommand()
        {
            // OK gets OKCommandCanExecute as its predicate, while Cancel has none and can always
            // run; both send the same message, so the close itself does not tell the two apart.
            OKCommand = new RelayCommand(() =>
            {
                Messenger.Default.Send(Constants.CLOSING_WINDOW);
            }, OKCommandCanExecute);

            CancelCommand = new RelayCommand(() =>
            {
                Messenger.Default.Send(Constants.CLOSING_WINDOW);
            });
        }

        /// <summary>
        /// Handles only KeyEventArgs with Escape and sends "ExecuteWindowKeyDownCommand/Escape";
        /// other keys and other argument types are ignored.
        /// </summary>
        public override void ExecuteWindowKeyDownCommand(object obj)
        {
            var eventArgs = obj as System.Windows.Input.KeyEventArgs;
            if (eventArgs == null)
                return;

            if (eventArgs.Key == Key.Escape)
                Messenger.Default.Send($"{nameof(ExecuteWindowKeyDownCommand)}/{nameof(Key.Escape)}");
        }

        protected override void OnLoaded()
        {
            string languageCode = LocalizationManager.LanguageCode;

            // The path is built from the process's current directory, not the executable's folder;
            // with language code "en" it becomes <current>\Terms\en\TermsAgreement.xaml.
            string termsAgreementPath = Path.Combine(Environment.CurrentDirectory, string.Concat("Terms\\", languageCode, "\\TermsAgreement.xaml"));
            AldeNo.Logger.Instance.Debug(string.Concat("Agreement document path : ", termsAgreementPath));
            TermsAgreementDocument = FlowDocumentHelper.Load(termsAgreementPath, null);

            // Follows the same per-language folder layout as the terms document, with
            // PersonalAgreement.xaml.
            string personalAgreementPath = Path.Combine(Environment.CurrentDirectory, string.Concat("Terms\\", languageCode, "\\PersonalAgreement.xaml"));
            AldeNo.Logger.Instance.Debug(string.Concat("Agreement document path : ", personalAgreementPath));
            PersonalAgreementDocument = FlowDocumentHelper.Load(personalAgreementPath, null);
        }

        protected override void OnUnloaded()
        {
            // Both documents must be non-null here, so OnLoaded must have run and produced them;
            // their blocks are cleared before the references are dropped.
            TermsAgreementDocument.Blocks.Clear();
            TermsAgreementDocument = null;
            PersonalAgreementDocument.Blocks.Clear();
            PersonalAgreementDocument = null;
        }

        /// <summary>
        /// True only when both agreement flags are set; for example, terms true and personal false
        /// gives false.
        /// </summary>
        private bool OKCommandCanExecute()
        {
            if (IsTermsAgreement)
                return IsPersonalAgreement;
            
            return false;
        }
    }
}
