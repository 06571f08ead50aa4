/*
 * Implements part of the launcher service provider: stopping the status timer, FIDO session
 * authentication, saving and deleting the current account, and the NCoinRecharged and Kicked
 * events. Blocking work such as loading installed games and the NP API queries runs on the thread
 * pool through Task.Run, and the NP API wrappers build a new NpApiController on each call, so they
 * share no state. Shared instance state is limited to statusTimer, LoginResult and the two handler
 * fields, which are updated without locks.
 */
using CefSharp;
using Core;
using GalaSoft.MvvmLight;
using Fenberia.Data;
using Fenberia.Data.AppLanguages;
using Fenberia.Data.Enums;
using Fenberia.Data.Models.NPData;
using Fenberia.Infrastructure;
using ElneRex.Helpers;
using ElneRex.Properties;
using AldeNo;
using NP.Sdk;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace ElneRex.ViewModels
{
	public partial class LauncherServiceLocator : ViewModelBase, ILauncherServiceProvider
	{
		#region Implementation of ILauncherServiceProvider

		public void StopGetAuthenticationStatus()
		{
			// The flag is reassigned from a ResourceReader value before the timer check, so it
			// changes even when no timer is running.
			isAuthenticating = ResourceReader.ReadInt32(2840) != 0;
			if (this.statusTimer != null)
			{
				// The field is stopped through a local copy and then set to null, so a second call
				// finds no timer and only resets the flag.
				DispatcherTimer timer = this.statusTimer;
				timer.Stop();
				this.statusTimer = null;
			}
		}

		public async Task<IList<Game>> GetInstalledGames()
		{
			return await Task.Run(delegate
			{
				// Items are read and filtered on a pool thread; only those for which
				// GetGameListFilter compares equal to true are kept, and the result is a new list.
				IList<Game> games = (from item in new PortableGameApp().GetItemList()
									 where ServiceChecker.GetGameListFilter(item) == true
									 select item).ToList<Game>();

				return games;
			});
		}

		public async Task<SecAuthResult> RequestAuthenticateFidoAsync(string sessionId, int timeout, CancellationToken ctsToken)
		{
			// The token goes both to Task.Run, so a token cancelled before the work starts yields
			// a cancelled task, and to AuthSession itself.
			return await Task.Run(delegate
			{
				AuthController controller = new AuthController();
				BaseResponseResult<HttpStatusCode> baseResponseResult = controller.AuthSession(sessionId, timeout, ctsToken);

				// 200 maps to Authenticated and 408 to AuthenticationTimeout; 403 and every other
				// code map to AuthenticationFail, and only the log text tells a decline from a
				// general failure.
				switch (baseResponseResult.HttpCode)
				{
					case HttpStatusCode.OK:
						AldeNo.Logger.Instance.Info("RequestAuthenticateFidoAsync Logger - Authenticate succeed");
						return SecAuthResult.Authenticated;
					case HttpStatusCode.RequestTimeout:
						AldeNo.Logger.Instance.Info("RequestAuthenticateFidoAsync Logger - Authenticate timeout");
						return SecAuthResult.AuthenticationTimeout;
					case HttpStatusCode.Forbidden:
						AldeNo.Logger.Instance.Info("RequestAuthenticateFidoAsync Logger - Authenticate declined");
						return SecAuthResult.AuthenticationFail;
					default:
						AldeNo.Logger.Instance.Info("RequestAuthenticateFidoAsync Logger - Authenticate failed");
						return SecAuthResult.AuthenticationFail;
				}
			}, ctsToken);
		}

		public void NotifyWebPopupClose(string popupUrl)
		{
			if (string.IsNullOrEmpty(popupUrl))
			{
				return;
			}
			// Only the host is compared, so any popup URL on the same host as the close-notice URL
			// raises NCoinRecharged; other URLs are ignored.
			if (ServiceChecker.EqualsHost(this.GetPopupCloseNoticeUrl(), popupUrl))
			{
				this.OnNCoinRecharged();
			}
		}

		public event EventHandler NCoinRecharged
		{
			add
			{
				// Lock-free add: combine with the snapshot and publish with CompareExchange,
				// retrying when another thread replaced the field in between.
				EventHandler handler = this.nCoinRechargedHandler;
				EventHandler original;
				do
				{
					original = handler;
					EventHandler combined = (EventHandler)Delegate.Combine(original, value);
					handler = Interlocked.CompareExchange<EventHandler>(ref this.nCoinRechargedHandler, combined, original);
				}
				while (handler != original);
			}
			remove
			{
				EventHandler handler = this.nCoinRechargedHandler;
				EventHandler original;
				do
				{
					original = handler;
					EventHandler reduced = (EventHandler)Delegate.Remove(original, value);
					handler = Interlocked.CompareExchange<EventHandler>(ref this.nCoinRechargedHandler, reduced, original);
				}
				while (handler != original);
			}
		}

		/// <summary>
		/// Raised with this as sender and EventArgs.Empty; with no subscribers nothing happens.
		/// </summary>
		private void OnNCoinRecharged()
		{
			if (this.nCoinRechargedHandler == null)
			{
				return;
			}
			this.nCoinRechargedHandler(this, EventArgs.Empty);
		}

		public void TrySaveCurrentAccount()
		{
			// Nothing is saved or logged when the login carries an error; without an error, a
			// missing SessionId or PlayPcClientSessionId only logs a warning.
			if (this.LoginResult.Error == null)
			{
				if (string.IsNullOrEmpty(this.LoginResult.SessionId) == false)
				{
					if (string.IsNullOrEmpty(this.LoginResult.PlayPcClientSessionId) == false)
					{
						AccountManager.AddAccount(this.LoginResult.SessionId, this.LoginResult.PlayPcClientSessionId, null);
						return;
					}
				}
				AldeNo.Logger.Instance.Info("Warning_Auth");
			}
		}

		public void TryDeleteCurrentAccount()
		{
			// Deletion is keyed by PlayPcClientSessionId alone; SessionId is not checked here.
			if (this.LoginResult.Error == null)
			{
				if (string.IsNullOrEmpty(this.LoginResult.PlayPcClientSessionId) == false)
				{
					AccountManager.DeleteAccount(this.LoginResult.PlayPcClientSessionId);
					return;
				}
				AldeNo.Logger.Instance.Error("Error_Misc_Integrity");
			}
		}

		public async Task<GameSubscriptionResult> GetGameSubscriptionAsync(string appGroupCode)
		{
			return await Task.Run<GameSubscriptionResult>(delegate
			{
				// Each call builds its own controller from the application base directory and the
				// game URL, with null as the third argument.
				NpApiController npApiController = new NpApiController(AppDomain.CurrentDomain.BaseDirectory, ServiceChecker.GetGameUrl(), null);
				return npApiController.GetGameSubscription(appGroupCode);
			});
		}

		public async Task<GeolocationResponse> GetGeolocationAsync()
		{
			return await Task.Run<GeolocationResponse>(delegate
			{
				NpApiController npApiController = new NpApiController(AppDomain.CurrentDomain.BaseDirectory, ServiceChecker.GetGameUrl(), null);
				return npApiController.GetGeolocation();
			});
		}

		public Task<IList<GameGroup>> ReloadGameGroupAsync()
		{
			// Not async: the task from Task.Run is returned directly, so ReloadGameGroup runs on a
			// pool thread and its exceptions surface through that task.
			return Task.Run<IList<GameGroup>>(new Func<IList<GameGroup>>(this.ReloadGameGroup));
		}

		public async Task<InternetCafeChargeResult> GetInternetCafeChargeAsync(string appId, string userId)
		{
			return await Task.Run<InternetCafeChargeResult>(delegate
			{
				NpApiController npApiController = new NpApiController(AppDomain.CurrentDomain.BaseDirectory, ServiceChecker.GetGameUrl(), null);
				return npApiController.GetInternetCafeCharge(appId, userId);
			});
		}

		public async Task<InternetCafeChargeModeResult> SetInternetCafeChargeAsync(int multiChargeOn)
		{
			return await Task.Run<InternetCafeChargeModeResult>(delegate
			{
				NpApiController npApiController = new NpApiController(AppDomain.CurrentDomain.BaseDirectory, ServiceChecker.GetGameUrl(), null);
				return npApiController.PostInternetCafeCharge(multiChargeOn);
			});
		}

		public async Task<NPPolicyMaintenanceResult> GetLauncherMaintenanceResult()
		{
			return await Task.Run<NPPolicyMaintenanceResult>(delegate
			{
				NpApiController npApiController = new NpApiController(AppDomain.CurrentDomain.BaseDirectory, ServiceChecker.GetGameUrl(), null);
				return npApiController.GetLauncherMaintenance();
			});
		}

		/// <summary>
		/// Uses the same compare-and-retry pattern as NCoinRecharged so concurrent subscribers are
		/// not lost.
		/// </summary>
		public event SessionChangedHandler Kicked
		{
			add
			{
				SessionChangedHandler action = this.kickedHandler;
				SessionChangedHandler action2;
				do
				{
					action2 = action;
					SessionChangedHandler value2 = (SessionChangedHandler)Delegate.Combine(action2, value);
					action = Interlocked.CompareExchange<SessionChangedHandler>(ref this.kickedHandler, value2, action2);
				}
				while (action != action2);
			}
			remove
			{
				SessionChangedHandler action = this.kickedHandler;
				SessionChangedHandler action2;
				do
				{
					action2 = action;
					SessionChangedHandler value2 = (SessionChangedHandler)Delegate.Remove(action2, value);
					action = Interlocked.CompareExchange<SessionChangedHandler>(ref this.kickedHandler, value2, action2);
				}
				while (action != action2);
			}
		}

		private void OnKicked(SessionChangedEventArgs args)
		{
			if (this.kickedHandler == null)
			{
				return;
			}
			// The caller's SessionChangedEventArgs are passed through unchanged with this as
			// sender.
			this.kickedHandler(this, args);
		}

		/// <summary>
		/// GameId is overwritten with the GameCode setting only when the service network differs
		/// from the resource value, ClientCode is non-empty, and ClientCode contains the game's
		/// code as a substring; for example, ClientCode "AB,CD" with code "CD" matches. The method
		/// returns true in every case.
		/// </summary>
		private bool UpdateGameLocation(Game game)
		{
			ServiceNetworks serviceNetworks = this.ServiceNetwork;
			string clientCode = ConfigurationManager.AppSettings["ClientCode"];
			if ((int)serviceNetworks != ResourceReader.ReadInt32(2872))
			{
				if (string.IsNullOrEmpty(clientCode) == false)
				{
					if (clientCode.Contains(game.GetCode()))
					{
						game.GameId = ConfigurationManager.AppSettings["GameCode"];
					}
				}
			}
			return true;
		}

		#endregion
	}
}
