/*
 * Backs a game-picker window. Outside design mode it wires three relay commands and asynchronously
 * loads the game list from the backend service, turning each entry into a CommonData that holds
 * its game id and card image. Tab moves SelectedGame to the next game and wraps to the first after
 * the last. A left-button release or Enter sets the close flag and runs the selection-changed
 * command, which sends a stop message over the default messenger only when a game is selected and
 * the flag is set. Key presses handled here are also flagged on the backend service instance.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Fenberia.Data.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ElneRex.ViewModels
{
	public class SelectGameWindowViewModel : WindowViewModelBase
	{
		#region Variables

		private IList<CommonData> _games;
		private bool _isCloseSelectedGameWindow;
		private CommonData _selectedGame;

		#endregion

		#region Constructors

		/// <summary>
		///     生成实例
		/// </summary>
		public SelectGameWindowViewModel()
		{
			// In design mode a fixed sample list is shown and no commands or backend call are set
			// up, so the command properties stay null there.
			if (IsInDesignMode)
			{
				Games = new List<CommonData>
				{
					new CommonData {Sn = StringResources.OTW7},
					new CommonData {Sn = StringResources.TL},
					new CommonData {Sn = StringResources.BS},
					new CommonData {Sn = StringResources.LC}
				};
				return;
			}
			Load();
		}

		#endregion

		#region Properties

		/// <summary>
		///     游戏组件
		/// </summary>
		public IList<CommonData> Games
		{
			get => _games;
			set => Set(() => Games, ref _games, value);
		}

		/// <summary>
		///     已选中的游戏
		/// </summary>
		public CommonData SelectedGame
		{
			get => _selectedGame;
			set
			{
				// Unlike Games, this assigns and notifies even when the new value equals the old
				// one.
				_selectedGame = value;
				RaisePropertyChanged(() => SelectedGame);
			}
		}

		/// <summary>
		///     是否关闭选择游戏视图标志
		/// </summary>
		public bool IsCloseSelectedGameWindow
		{
			get => _isCloseSelectedGameWindow;
			set => _isCloseSelectedGameWindow = value;
		}

		/// <summary>
		///     改变选中的 游戏命令
		/// </summary>
		public ICommand SelectionChangedCommand { get; set; }

		/// <summary>
		///     鼠标左键弹起命令
		/// </summary>
		public ICommand MouseLeftButtonUpCommand { get; set; }

		/// <summary>
		///     Tab 命令
		/// </summary>
		public ICommand TabCommand { get; set; }

		#endregion

		#region Operations

		private async void Load()
		{
			SelectionChangedCommand = new RelayCommand(SelectGameWindowReady);
			MouseLeftButtonUpCommand = new RelayCommand(CloseSelectedGameWindow);
			TabCommand = new RelayCommand(ShowSelectedGameWindow);

			// Load is async void, so the constructor returns before Games is filled; assigning
			// Games through Set raises change notification once the list arrives.
			var gameGroups = await L1BackendServices.Instance.GetGameInfoAsync(false, null);
			Games = gameGroups.Select(
				d => new CommonData {Sn = d.Game.GameId, ImageUrl = d.CardImage}).ToList();
		}

		/// <summary>
		///     选中的游戏改变时
		/// </summary>
		private void SelectGameWindowReady()
		{
			if (SelectedGame != null)
			{
				if (IsCloseSelectedGameWindow)
				{
					Messenger.Default.Send<string>(MessageExtensions.StopMaintenanceInfoService);
				}
			}
		}

		/// <summary>
		///     关闭 选择游戏 窗口
		/// </summary>
		private void CloseSelectedGameWindow()
		{
			// The flag must be set before the command runs, because SelectGameWindowReady only
			// sends the stop message when it is true.
			IsCloseSelectedGameWindow = true;
			SelectionChangedCommand.Execute(null);
		}

		/// <summary>
		///     选中下一个游戏
		/// </summary>
		private void ShowSelectedGameWindow()
		{
			IsCloseSelectedGameWindow = false;
			if (Games == null || Games.Count == 0)
			{
				return;
			}
			var index = Games.IndexOf(SelectedGame);
			// With four games and the last one selected, index 3 is at least 3 and becomes -1, so
			// item 0 is chosen. A null or unlisted SelectedGame gives -1 from IndexOf, which also
			// selects item 0.
			if (index >= Games.Count - 1)
			{
				index = -1;
			}
			SelectedGame = Games[index + 1];
		}

		/// <inheritdoc />
		/// <summary>
		///     窗口键盘按下命令
		/// </summary>
		/// <param name="obj">按键参数</param>
		public override void ExecuteWindowKeyDownCommand(object obj)
		{
			// Any argument that is not a KeyEventArgs is ignored.
			if (!(obj is KeyEventArgs arg))
			{
				return;
			}

			switch (arg.Key)
			{
				case Key.Tab:
					TabCommand.Execute(null);
					break;
				case Key.Enter:
					IsCloseSelectedGameWindow = true;
					SelectionChangedCommand.Execute(null);
					arg.Handled = true;
					break;
			}

			// Here only Enter sets Handled, unless the args arrive already handled. In either case
			// the backend instance is told the key press was handled.
			if (arg.Handled)
			{
				arg.Handled = true;
				L1BackendServices.Instance.IsKeyDownHandled = true;
			}
		}

		#endregion

		/// <summary>
		///     Sample games the designer lists.
		/// </summary>
		private static class StringResources
		{
			public const string OTW7 = "OTW7";
			public const string TL = "TL";
			public const string BS = "BS";
			public const string LC = "LC";
		}
	}
}
