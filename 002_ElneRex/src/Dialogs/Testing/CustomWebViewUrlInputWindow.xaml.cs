/*
 * Shows a modal dialog that reads a URL from a text box and returns it through Url. The OK button
 * or Enter sets DialogResult to true, and Close sets it to false. Two extra buttons clear the CEF
 * cache and delete all cookies.
 */
using System.Windows;
using System.Windows.Input;
using CysaNo.Common;
using ElneRex.Helpers;

namespace ElneRex.Dialogs.Testing;

public partial class CustomWebViewUrlInputWindow : Window
{
	private string _Url;

	public CustomWebViewUrlInputWindow()
	{
		InitializeComponent();
		Loaded += CustomWebViewUrlInputWindow_Loaded;
	}

	public string Url
	{
		get { return _Url;  }
		set { _Url = value; }
	}

	private void CustomWebViewUrlInputWindow_Loaded(object sender, RoutedEventArgs e)
	{
		this.UrlTextBox.Focus();
	}

	private void CloseButton_Click(object sender, RoutedEventArgs e)
	{
		this.DialogResult = false;
		this.Close();
	}

	private void TopView_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
	{
		DragMove();
	}

	private void OKButton_OnClick(object sender, RoutedEventArgs e)
	{
		this.OK();
	}

	void OK()
	{
		// Url is copied only on confirm, so after a cancel it keeps whatever value the caller set.
		this.Url = this.UrlTextBox.Text;
		this.DialogResult = true;
		this.Close();
	}

	private void UrlTextBox_OnKeyUp(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.Enter)
		{
			this.OK();
		}
	}
	
	private void ClearCacheButton_OnClick(object sender, RoutedEventArgs e)
	{
		CefHelper.ClearCache();
		// The success box is owned by the application's main window, not by this dialog.
		MessageBox.Show(Application.Current.MainWindow, Messages.SucceededText);
	}

	private async void ClearCookieButton_OnClick(object sender, RoutedEventArgs e)
	{
		// The success message appears only after the cookie deletion task completes.
		await CefHelper.DeleteAllCookiesAsync();
		MessageBox.Show(Application.Current.MainWindow, Messages.SucceededText);
	}
}
