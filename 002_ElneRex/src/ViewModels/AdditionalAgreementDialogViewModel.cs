/*
 * Backs a dialog that collects a date of birth from year, month and day lists plus agreement
 * checkboxes. It reports OK or Cancel by broadcasting a message key through the default MVVM Light
 * messenger. The constructor fills the lists, each led by an empty entry, and OnLoaded selects
 * those empty entries so the dialog opens with no date chosen. CanExecuteOK decides when OK is
 * available from the three selections and the checkbox flags. Pressing Escape sends the same
 * cancel key as the Cancel command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Input;

namespace ElneRex.ViewModels
{
    public class AdditionalAgreementDialogViewModel : WindowViewModelBase
    {

        #region Private Variables
        private bool _confirmDeleteAccount;
        private IList<string> _days;
        private string _dcHyperlinkText;
        private bool _isAgreement;
        private bool _isOtherDC;
        private IList<string> _months;
        private string _selectedDay;
        private string _selectedMonth;
        private string _selectedYear;
        private IList<string> _years;
        #endregion

        public AdditionalAgreementDialogViewModel()
        {
            // 避免在design mode出现错误
            if (IsInDesignMode)
                return;

            #region initialize DOB comboboxes
            // The years run from the current year down to 1901, newest first, because the loop
            // stops once year reaches 1900. Index 0 is the empty placeholder that CanExecuteOK
            // treats as no choice.
            var yearList = new List<string> { "" };
            for (int year = DateTime.Now.Year; year > 1900; --year)
                yearList.Add(year.ToString());
            Years = yearList;

            var monthList = new List<string> { "" };
            for (int i = 1; i <= 12; ++i)
                monthList.Add(i.ToString());
            Months = monthList;

            // The days run from 1 to 31 whichever month is selected.
            var dayList = new List<string> { "" };
            for (int i = 1; i <= 31; ++i)
                dayList.Add(i.ToString());
            Days = dayList;

            #endregion
            // OK only broadcasts its key, so the listener for that key acts on it. The command's
            // availability comes from CanExecuteOK.
            OKCommand = new GalaSoft.MvvmLight.Command.RelayCommand(() =>
            {
                Messenger.Default.Send(AdditionalAgreementDialogConstant.OKDialogMessageKey);
            }, CanExecuteOK);
            CancelCommand = new GalaSoft.MvvmLight.Command.RelayCommand(() =>
            {
                Messenger.Default.Send(AdditionalAgreementDialogConstant.CancelDialogMessageKey);
            });

        }

        public IList<string> Years
        {
            get => _years;
            set => Set(() => Years, ref _years, value);
        }

        public string SelectedYear
        {
            get => _selectedYear;
            set => Set(() => SelectedYear, ref _selectedYear, value);
        }

        public IList<string> Months
        {
            get => _months;
            set => Set(() => Months, ref _months, value);
        }

        public string SelectedMonth
        {
            get => _selectedMonth;
            set => Set(() => SelectedMonth, ref _selectedMonth, value);
        }

        public IList<string> Days
        {
            get => _days;
            set => Set(() => Days, ref _days, value);
        }

        public string SelectedDay
        {
            get => _selectedDay;
            set => Set(() => SelectedDay, ref _selectedDay, value);
        }

        public bool IsOtherDC
        {
            get => _isOtherDC;
            set => Set(() => IsOtherDC, ref _isOtherDC, value);
        }

        public bool IsAgreement
        {
            get => _isAgreement;
            set => Set(() => IsAgreement, ref _isAgreement, value);
        }

        public bool ConfirmDeleteAccount
        {
            get => _confirmDeleteAccount;
            set => Set(() => ConfirmDeleteAccount, ref _confirmDeleteAccount, value);
        }

        public ICommand OKCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public string DCHyperlinkText
        {
            get => _dcHyperlinkText;
            set => Set(() => DCHyperlinkText, ref _dcHyperlinkText, value);
        }

        public override void ExecuteWindowKeyDownCommand(object obj)
        {
            // Any parameter that is not a key event is ignored.
            if (!(obj is System.Windows.Input.KeyEventArgs e))
            {
                return;
            }
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                Messenger.Default.Send(AdditionalAgreementDialogConstant.CancelDialogMessageKey);
            }
        }

        /// <summary>
        /// Relies on the lists the constructor fills, which stay null in design mode. Selecting
        /// each list's empty first entry means OK starts out unavailable.
        /// </summary>
        protected override void OnLoaded()
        {
            SelectedYear = Years.First();
            SelectedMonth = Months.First();
            SelectedDay = Days.First();
        }

        private bool CanExecuteOK()
        {
            // IndexOf > 0 rejects both the empty placeholder at index 0 and a value not in the
            // list, such as null, which gives -1. For example, SelectedDay "" gives 0, so the
            // check fails.
            if (Years.IndexOf(SelectedYear) > 0 && Months.IndexOf(SelectedMonth) > 0 && Days.IndexOf(SelectedDay) > 0)
            {
                // With all three parts chosen, a false IsAgreement always gives false. Agreement
                // without IsOtherDC gives true, and agreement with IsOtherDC also needs
                // ConfirmDeleteAccount.
                if (!IsOtherDC && IsAgreement)
                    return true;
                if (IsOtherDC && IsAgreement)
                    return ConfirmDeleteAccount;
                return false;
            }
            return false;
        }
    }
}
