/*
 * Holds the bindable state of a main window view: margins and background image names, game groups
 * and the selected group, menu items, the embedded browser, and the commands the view invokes.
 * Assigning GameGroups registers every listed game with the activity subscriber before the change
 * is announced. Choosing a group moves property-change watching to that group, hands it to
 * LauncherService and broadcasts it through the messenger. Both margins and several startup flags
 * come from ResourceReader when the type or an instance is initialized. The constructor either
 * builds sample data for the designer or registers subscriptions at run time.
 */
namespace ElneRex.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Fenberia.Data;
    using MvvmDialogs;
    using ElneRex.Controls;
    using ElneRex.Models;
    using ElneRex.Services.GameActivity;

    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        public static readonly string PrimaryBackgroundImageName = "background.jpg";
        public static readonly string SecondaryBackgroundImageName = "subBackground.png";

        /// <summary>
        /// Read once during type initialization, in the left, top, right, bottom order that
        /// Thickness takes them; the constructor assigns this value to BrowserMargin, so the home
        /// layout is the starting one.
        /// </summary>
        public static readonly Thickness MarginForHome = new Thickness(Core.ResourceReader.ReadDouble(3600), Core.ResourceReader.ReadDouble(3608), Core.ResourceReader.ReadDouble(3616), Core.ResourceReader.ReadDouble(3624));
        public static readonly Thickness MarginForSubPage = new Thickness(Core.ResourceReader.ReadDouble(3632), Core.ResourceReader.ReadDouble(3640), Core.ResourceReader.ReadDouble(3648), Core.ResourceReader.ReadDouble(3656));

        /// <summary>
        /// These counters are static, so every instance of the view model shares them rather than
        /// keeping its own.
        /// </summary>
        private static int launchCounter;
        private static int sessionCounter;
        private static int tickCount;
        private static int pageIndex;
        private static int animationStep;

        private string backgroundImageSource;
        private bool? dialogResult;
        private bool isBusy;
        private Launcher launcher;
        private string startPageUrl;
        private bool isNavigating;
        private string currentUrl;
        private Thickness browserMargin;
        private string browserLoadErrorTooltipText;
        private bool isSubPageOpen;
        /// <summary>
        /// A nonzero resource value turns the flag on and zero leaves it off; canSelectGame and
        /// showGnb follow the same rule.
        /// </summary>
        private bool hasSubMenu = Core.ResourceReader.ReadInt32(3588) != 0;
        private bool isOpenAuthDashboard;
        private bool canSelectGame = Core.ResourceReader.ReadInt32(3592) != 0;
        private bool isProfileLoaded;
        private Offset primaryOffset;
        private Offset secondaryOffset;
        private bool allowBuffToon;
        private int downloadState;
        private System.Windows.Controls.Border contentBorder;

        private ICommand openMPlayerCommand;
        private ICommand logoutCommand;
        private ICommand tooltipClickedCommand;
        private ICommand exitCommand;
        private ICommand backCommand;
        private ICommand goForwardCommand;

        private string mainBackgroundImage;
        public string MainBackgroundImage
        {
            get => mainBackgroundImage;
            // Set stores the value through the field reference and takes the property name from
            // the lambda, so the notification stays matched if the property is renamed.
            set => Set(() => MainBackgroundImage, ref mainBackgroundImage, value);
        }

        private bool showGnb = Core.ResourceReader.ReadInt32(3596) != 0;
        public bool ShowGnb
        {
            get => showGnb;
            set => Set(() => ShowGnb, ref showGnb, value);
        }

        private IList<GameGroup> gameGroups;
        public IList<GameGroup> GameGroups
        {
            get => gameGroups;
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("GameGroups can't be null");
                }

                // Subscribing happens before the field is assigned, so every game in every group
                // is already registered when bindings react to the GameGroups change. If
                // AddSubjects throws, the previous list stays in place.
                UpdateGameActivity(value);

                Set(() => GameGroups, ref gameGroups, value);
            }
        }

        private IDialogService dialogService;
        /// <summary>
        /// Resolved on first access and cached in the field; if GetService returns null, nothing is
        /// cached and the next access asks again.
        /// </summary>
        public IDialogService DialogService => dialogService ?? (dialogService = GetService<IDialogService>());

        /// <summary>
        /// Flattens every group into one sequence of games, so a game listed in two groups is
        /// passed to AddSubjects twice.
        /// </summary>
        private void UpdateGameActivity(IEnumerable<GameGroup> source)
        {
            // The flattened sequence is deferred, so each group's Games is read only when
            // AddSubjects enumerates it, and a group whose Games is null makes that enumeration
            // throw.
            gameActivitySubscriber.AddSubjects(source.SelectMany(sm => sm.Games));
        }

        private GameGroup selectedGameGroup;

        public GameGroup SelectedGameGroup
        {
            get => selectedGameGroup;
            set
            {
                // Null is rejected before any handler is moved, so a failed assignment leaves the
                // old group and its subscription in place.
                if (value == null)
                {
                    throw new NullReferenceException();
                }

                if (SelectedGameGroup != null)
                {
                    // Detaching from the outgoing group keeps one group at a time wired to
                    // OnWatchedPropertyChanged; assigning the same group again detaches and then
                    // reattaches it, so it still ends up with a single subscription.
                    SelectedGameGroup.PropertyChanged -= new PropertyChangedEventHandler(OnWatchedPropertyChanged);
                }

                selectedGameGroup = value;

                // Raised on every assignment, even when the same group is assigned again, and
                // before the new group's handler is attached.
                RaisePropertyChanged(() => SelectedGameGroup);

                if (SelectedGameGroup != null)
                {
                    SelectedGameGroup.PropertyChanged += new PropertyChangedEventHandler(OnWatchedPropertyChanged);
                }

                // The progress area shows the work of the group selected here; game work reads it from the service.
                LauncherService.Instance.SetSelectedGameGroup(value);
                // The group itself is the message, so recipients learn of the selection by
                // registering for GameGroup messages.
                MessengerInstance.Send(value);
            }
        }

        private NavigationWebBrowser webBrowser;

        public NavigationWebBrowser WebBrowser
        {
            get => webBrowser;
            set => Set(() => WebBrowser, ref webBrowser, value);
        }

        private ICommand homeCommand;
        public ICommand HomeCommand
        {
            get => homeCommand;
            // Command properties with plain setters raise no change notification, so a command
            // assigned after the view has bound is not picked up by that binding.
            set => homeCommand = value;
        }

        private bool isOpenProfileView;

        public bool IsOpenProfileView
        {
            get => isOpenProfileView;
            set => Set(() => IsOpenProfileView, ref isOpenProfileView, value);
        }

        private IList<MenuItem> gameMenuItems;
        public IList<MenuItem> GameMenuItems
        {
            get => gameMenuItems;
            set => Set(() => GameMenuItems, ref gameMenuItems, value);
        }
        private MenuItem selectedGameMenuItem;
        public MenuItem SelectedGameMenuItem
        {
            get => selectedGameMenuItem;
            set
            {
                // Unlike the Set-based properties, this one stores and notifies even when the
                // value is unchanged, and it names itself with a string that must match the
                // property name.
                selectedGameMenuItem = value;
                RaisePropertyChanged("SelectedGameMenuItem");
            }
        }

        private ICommand menuItemClickedCommand;
        public ICommand MenuItemClickedCommand
        {
            get => menuItemClickedCommand;
            set => menuItemClickedCommand = value;
        }

        private ICommand minimizeCommand;
        public ICommand MinimizeCommand
        {
            get => minimizeCommand;
            // Only this class can replace the minimize command; the other command properties shown
            // have public setters.
            private set => minimizeCommand = value;
        }

        private ICommand maximizeCommand;
        public ICommand MaximizeCommand
        {
            get => maximizeCommand;
            set => maximizeCommand = value;
        }

        private ICommand closeCommand;
        public ICommand CloseCommand
        {
            get => closeCommand;
            set => closeCommand = value;
        }

        private ICommand showSettingCommand;
        public ICommand ShowSettingCommand
        {
            get => showSettingCommand;
            set => showSettingCommand = value;
        }

        private WindowState windowState;

        private System.Windows.Forms.NotifyIcon trayIcon;

        private bool showWebContent;

        public bool ShowWebContent
        {
            get => showWebContent;
            set => Set(() => ShowWebContent, ref showWebContent, value);
        }

        private GameActivitySubscriber gameActivitySubscriber;

        private ICommand toggleProfileViewCommand;
        public ICommand ToggleProfileViewCommand
        {
            get => toggleProfileViewCommand;
            set => toggleProfileViewCommand = value;
        }

        private ICommand toggleAuthDashboardCommand;
        public ICommand ToggleAuthDashboardCommand
        {
            get => toggleAuthDashboardCommand;
            set => toggleAuthDashboardCommand = value;
        }

        private ICommand openNCStreamingCommand;
        public ICommand OpenNCStreamingCommand
        {
            get => openNCStreamingCommand;
            set => openNCStreamingCommand = value;
        }

        public MainWindowViewModel()
        {
            // Assigned before the branch, so the browser area starts with the home margin both in
            // the designer and at run time.
            BrowserMargin = MarginForHome;
            // In the designer no subscriptions are registered; instead one group of two sample
            // games feeds the bindings.
            if (IsInDesignMode)
            {
                var gameGroups = new List<Game>();
                gameGroups.Add(new Game()
                {
                    GameName = "Game1",
                    Icon = string.Empty,
                    IconHigh = string.Empty,
                    Link = @"http://www.naver.com"
                });
                gameGroups.Add(new Game()
                {
                    GameName = "Game 2",
                    Icon = string.Empty,
                    IconHigh = string.Empty,
                    Link = @"http://www.naver.com"
                });

                var groups = new List<GameGroup>();
                groups.Add(new GameGroup
                {
                    Games = gameGroups,
                    BackgroundImage = gameGroups.First().Icon,
                    CardImage = gameGroups.First().Icon,
                    DescriptionImage = gameGroups.First().Icon
                });

                // Going through the properties runs the same code as at run time: the setter
                // passes both sample games to gameActivitySubscriber, and selecting the first
                // group notifies LauncherService and the messenger.
                GameGroups = groups;
                SelectedGameGroup = GameGroups.First();
            }
            else
            {
                // The GameGroups setter is not called on this path, so the activity subscriber
                // receives games only when a list is later assigned.
                RegisterSubscriptions();
            }
        }
    }
}
