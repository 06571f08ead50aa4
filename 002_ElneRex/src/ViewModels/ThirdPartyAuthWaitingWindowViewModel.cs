/*
 * Drives a waiting window while a third-party sign-in runs. SetParam takes the provider kind and
 * starts SignInAsync, which builds a ThirdPartySignInProvider for a 500 by 500 rectangle, awaits
 * its sign-in and reports success, failure or error through SendResult. At construction,
 * OnWebWaitingSended is handed to other listeners through the messenger; calling it cancels the
 * shared CancellationTokenSource and sends an empty result. Both paths end in Dispose, and the
 * disposed flag limits the token source to a single disposal.
 */
namespace ElneRex.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Drawing;
	using System.Threading;
	using System.Threading.Tasks;
	using Formula;
	using Formula.Services.ThirdPartySignIn;
	using Formula.Services.ThirdPartySignIn.Data;
	using GalaSoft.MvvmLight.Messaging;
	using MvvmDialogs;
	using ElneRex.Messaging;
	using ElneRex.Models;
	using AldeNo;
	using Newtonsoft.Json;

	// ViewModel for ThirdPartyAuthWaitingWindow.xaml.
	public class ThirdPartyAuthWaitingWindowViewModel : WindowViewModelBase
	{
		/// <summary>
		/// The fixed list built in the constructor, handed unchanged to each provider that
		/// SignInAsync creates.
		/// </summary>
		private readonly IList<ExternalBrowserKind> browserKinds;
		private readonly Size windowSize;
		/// <summary>
		/// Created anew by each SignInAsync call and cancelled by OnWebWaitingSended; it is null
		/// until a sign-in starts.
		/// </summary>
		private CancellationTokenSource cancellationTokenSource;
		/// <summary>
		/// Set by Dispose(bool) so that later Dispose calls skip the token source.
		/// </summary>
		private bool disposed;
		private ThirdPartyKind thirdPartyKind;

		public ThirdPartyAuthWaitingWindowViewModel()
		{
			var browserKindList = new List<ExternalBrowserKind>();
			browserKindList.Add(ExternalBrowserKind.IE);
			browserKindList.Add(ExternalBrowserKind.Firefox);
			browserKindList.Add(ExternalBrowserKind.GoogleChrome);
			this.browserKinds = browserKindList;

			this.windowSize = new Size(500, 500);

			// Runs in the constructor, so listeners hold the cancel callback before SetParam can
			// start a sign-in.
			this.RegisterMessages();
		}

		#region Properties

		/* This properties must can be set when window start up. 
		   and it impossible to set source code when window start up.*/
		public ThirdPartyKind ThirdPartyKind
		{
			get
			{
				return thirdPartyKind;
			}

			set
			{
				bool changed = base.Set(nameof(ThirdPartyKind), ref thirdPartyKind, value, true);
			}
		}

		#endregion

		public override void SetParam(object parameter)
		{
			// A boxed ThirdPartyKind unboxes to the nullable; null or any other type yields null,
			// and nothing starts.
			var param = parameter as ThirdPartyKind?;
			if (param != null)
			{
				ThirdPartyKind ds = (ThirdPartyKind)parameter;
				this.ThirdPartyKind = ds;
				// Not awaited: the sign-in runs on after SetParam returns, and its outcome reaches
				// listeners only through the messages SendResult posts.
				Task normalLogin = this.SignInAsync(ds);
			}
		}

		// Currently, web part waiting page and lancher part waiting page are only one,
		// after migrate web waiting page, we need several waiting page.
		private void RegisterMessages()
		{
			/* Currently msg is crossThread operation so we must use dispatcher.Invoke. (msg was registered in MainWindowViewModel).
			   after migrate, all waiting page must reference MainWindowViewModel and must register messaged */
			Messenger.Default.Send(new GenericMessage<Action>(this, new Action(this.OnWebWaitingSended)));
		}

		private void ParseResult(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				// Inside SignInAsync, this throw lands in the general catch, which reports error
				// code -1.
				throw new ArgumentException("json can't null or empty.");
			}
			ThirdPartySignInResultParam result = JsonConvert.DeserializeObject<ThirdPartySignInResultParam>(json);
			this.SendResult(result);
		}

		private void SendErrorResult(int errorCode, string errorMessage = null)
		{
			// A missing message becomes an empty string, so receivers never get null from this
			// path.
			var result = new ThirdPartySignInResultParam(errorCode, errorMessage ?? string.Empty);
			this.SendResult(result);
		}

		private void OnWebWaitingSended()
		{
			ThirdPartySignInResultParam result;

			try
			{
				// it can be null when token complete after dialogresult True.
				if (this.cancellationTokenSource != null
					&& !(this.cancellationTokenSource.IsCancellationRequested))
				{
					// If this surfaces in SignInAsync as OperationCanceledException, that path
					// sends no result, so the result sent below is the only one.
					this.cancellationTokenSource?.Cancel();
				}
			}
			catch (Exception ex)
			{
				Logger.Instance.Info("WebWaringSendedHandle.");
				Logger.Instance.Error(ex);
			}
			finally
			{
				// clear variables.
				this.Dispose();
			}

			// A default-constructed result, sent whether or not the cancel succeeded.
			result = new ThirdPartySignInResultParam();
			this.SendResult(result);
		}

		private void SendResult(ThirdPartySignInResultParam result)
		{
			Messenger.Default.Send<ThirdPartySignInResultParam>(result);
			// Sent after the result, so listeners see the outcome before the window closes.
			Messenger.Default.Send<string>(WindowMessageTypes.CLOSE_WINDOW_MESSAGE);
		}

		// don't async void.
		private async Task SignInAsync(ThirdPartyKind thirdPartyKind)
		{
			ThirdPartySignInResult result = null;
			Rectangle windowRect = this.windowSize.ToRectangle();
			// Each call replaces the source, and OnWebWaitingSended cancels whichever one is
			// current.
			this.cancellationTokenSource = new CancellationTokenSource();
			var stopwatch = Stopwatch.StartNew();
			string methodName = string.Empty;
			ThirdPartySignInProvider signInProvider = null;

			try
			{
				try
				{
					signInProvider = ThirdPartySignInProvider
									.Create(
									Formula.Settings.AppSettings.Instance.ThirdPartySignIn.AppId,
									Formula.Settings.AppSettings.Instance.ThirdPartySignIn.RedirectUrl,
									thirdPartyKind,
									windowRect,
									(dic) =>
									{
										string parameters = string.Empty;
										foreach (var item in dic)
										{
											// For entries a=1 and b=2 this builds " a 1 b 2";
											// TrimEnd strips only trailing spaces, so the leading
											// one stays.
											parameters += $" {item.Key} {item.Value}";
										}

										Logger.Instance.Info(parameters.TrimEnd(' '));
										RequestTrace.Send("ThirdPartySignIn", dic);
									},
									this.browserKinds);

					try
					{
						methodName = "SignInAsync";
						// ConfigureAwait(false) lets the rest run off the calling thread, so the
						// result and close messages may be sent from a pool thread.
						result = await signInProvider.SignInAsync(this.cancellationTokenSource.Token)
								.ConfigureAwait(false);

						if (!result.IsSuccess)
						{
							Logger.Instance.Info(
								string.Format("ThirdParty login canceled. {0} / {1}", thirdPartyKind, result.Status)
								+ string.Format(" / code: {0} / value: {1} / error: {2}", result.ResultCode, result.ResultValue, signInProvider.ErrorMessage)
								+ string.Format(" / window: {0}, {1}, {2}, {3}", windowRect.X, windowRect.Y, windowRect.Width, windowRect.Height));
							ApplicationInfoEntry.Send(new ThirdPartySignInFailedEntry(thirdPartyKind, result.Status, signInProvider.ErrorMessage, windowRect, result.ResultCode, result.ResultValue));
							this.SendErrorResult(result.ResultCode, result.ResultValue);
							// methodName records the last stage reached and is logged with the
							// elapsed time in the outer finally.
							methodName = "result is null";
							return;
						}

						this.ParseResult(result.OriginalMessageData);
						methodName = "OriginalMessageData";
					}
					finally
					{
						// Runs on success, failure and exceptions alike, so the provider is
						// disposed before the outer catches run.
						if (signInProvider != null)
						{
							signInProvider.Dispose();
						}
					}
				}
				catch (OperationCanceledException)
				{
					// cancled by user not error.
					string cancel = "OperationCanceledException";
					// No result is sent here; OnWebWaitingSended sends one when it triggers the
					// cancel.
					methodName = cancel;
				}
				catch (Exception ex)
				{
					string exMessage = "Error";
					methodName = exMessage;
					Logger.Instance.Error(ex);
					// -1 marks any unexpected exception, including a failed JSON parse.
					this.SendErrorResult(-1);
				}
			}
			finally
			{
				stopwatch.Stop();
				// Elapsed seconds are rounded to three places, so 1.23456 is logged as "1.235s".
				Logger.Instance.Info("BatchData.LoginThirdPartyBatch / elapsed: " + stopwatch.Elapsed.TotalSeconds.ToString("0.000") + "s / methodName: " + methodName);
				// Whichever of this and OnWebWaitingSended calls Dispose first disposes the token
				// source; the second call returns at once.
				this.Dispose();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		// for dispose pattern. because explicit call cancel() doesn't dispose token resource. (IO)
		private void Dispose(bool disposing)
		{
			if (this.disposed)
			{
				return;
			}

			// Only disposing true releases the token source; with false the method only sets the
			// flag.
			if (disposing)
			{
				// dispose managed state.
				if (this.cancellationTokenSource != null)
				{
					this.cancellationTokenSource.Dispose();
				}
			}

			this.disposed = true;
		}
	}
}
