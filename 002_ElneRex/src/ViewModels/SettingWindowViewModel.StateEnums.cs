using System;
using System.Windows;
using Fenberia.Infrastructure;
using GalaSoft.MvvmLight.Command;
using MvvmDialogs;
using ElneRex.Helpers;
using AldeNo;

namespace ElneRex.ViewModels
{



    /// <summary>
    /// Defines the <see cref="SettingWindowViewModel" />
    /// </summary>
    public partial class SettingWindowViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Progress of loading the settings data.
        /// </summary>
        private enum LoadPhase : int
        {
            /// <summary>
            /// Zero is the value an enum field holds before any assignment, so a new view model
            /// starts in Idle without explicit initialization.
            /// </summary>
            Idle = 0,
            /// <summary>
            /// Values rise with progress, Idle to Loading to Loaded.
            /// </summary>
            Loading = 1,
            Loaded = 2,
        }

        /// <summary>
        /// Lifecycle of a settings change.
        /// </summary>
        private enum ChangeState : int
        {
            /// <summary>
            /// None is zero, so an untouched field reads as no change; numbering follows the
            /// lifecycle order Pending, Active, Completed.
            /// </summary>
            None = 0,
            Pending = 1,
            Active = 2,
            Completed = 3,
            /// <summary>
            /// Device list states while the lists load (Init, AutoNG).
            /// </summary>
            Loading = 4,
            Loaded = 5,
            Empty = 6,
        }
    }
}
