/*
 * Backs a window that shows an agreement for the launcher's currently selected game and records
 * whether the user accepts it. When the view loads, a link is built from the game's region, the
 * configured publisher and the game id, and EulaBuilder turns it into a bindable FlowDocument.
 * Accepting stamps the game and sends a messenger message, and cancelling sends a different one.
 * SelectedGame is read live from LauncherManager.Instance each time, so nothing is cached per
 * game.
 */
using Core;
using ElneRex.Helpers;
using Fenberia.Data;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using ElneRex.Settings;
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace ElneRex.ViewModels
{
    public class InstallGameAgreementViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Written only through the property setter, so bound views get change notifications.
        /// </summary>
        private FlowDocument _installAgreementDocument;

        public InstallGameAgreementViewModel()
        {
            this.InstallAgreementCommand = new RelayCommand(InstallAgreementCommand_Execute);
            this.CancelCommand = new RelayCommand(CancelCommand_Execute);
        }

        #region Relay commands

        public ICommand InstallAgreementCommand { get; set; }

        public ICommand CancelCommand { get; set; }
        #endregion

        #region Properties

        public string GameTitle
        {
            get
            {
                // Needs a selected game, and is recomputed on every read.
                return this.SelectedGame.GameName;
            }
        }

        public Game SelectedGame
        {
            get
            {
                return LauncherManager.Instance.SelectedGame;
            }
        }

        public FlowDocument InstallAgreementDocument
        {
            get { return _installAgreementDocument; }
            set
            {
                // MvvmLight's Set raises PropertyChanged only when the new document differs from
                // the stored one.
                Set(() => this.InstallAgreementDocument, ref _installAgreementDocument, value);
            }
        }

        #endregion

        private void CancelCommand_Execute()
        {
            Messenger.Default.Send(EmbeddedStrings.ReadString(10285));
        }

        private void InstallAgreementCommand_Execute()
        {
            // Records local time, not UTC.
            this.SelectedGame.AcceptedEula = DateTime.Now;
            Messenger.Default.Send(EmbeddedStrings.ReadString(10444));
        }

        protected override void OnLoaded()
        {
            //Get the path to the eula file for the selected game.
            ServiceRegion region = SelectedGame.ServiceRegion;
            string publisher = Config.Publisher;
            string gameId = SelectedGame.GameId;
            string url = ServiceConfiguration.GetEULALink(region, publisher, gameId);

            var docFormat = EmbeddedStrings.ReadString(2660);
            // The embedded format string and the link together produce the document shown to the
            // user.
            var eulaToInsert = EulaBuilder.FormatEula(url, docFormat);

            this.InstallAgreementDocument = eulaToInsert;
        }

        public override void Cleanup()
        {
            Messenger.Default.Unregister(this);
            // Going through the setter lets the bound view release the document.
            this.InstallAgreementDocument = null;
        }

        protected override void OnUnloaded()
        {
            // Hands this instance back to the container whenever the view unloads.
            SimpleIoc.Default.Unregister<InstallGameAgreementViewModel>(this);
        }
    }
}
