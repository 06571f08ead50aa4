using System.Timers;
using GalaSoft.MvvmLight;
using System.Windows.Threading;
using Fenberia.Controls;
using Fenberia.Controls.Util;
using Fenberia.Data;
using Fenberia.Infrastructure;
using GameUpdateService;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using CommonServiceLocator;
using AldeNo;

namespace SelfUpdater.ViewModel
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds no state or commands; the dialog is driven by SelfUpdaterViewModel instead.
        /// </summary>
        public MainViewModel()
        {
        }
    }
}
