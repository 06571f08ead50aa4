using ElneRex.ViewModels;
using ElneRex.Views;
using Fenberia.Data;
using GalaSoft.MvvmLight.Messaging;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using Message = ElneRex.Messaging.VerifyIpAuthCodeMessage;

namespace ElneRex.Dialogs;

/// <summary>
/// Anti Fraud Code 認証ウィンドウクラス
/// </summary>
public partial class VerifyIpAuthCodeWindow :
    Window,
    IViewOfViewModel
{
#if DEBUG
    [MethodImpl(MethodImplOptions.NoInlining)]
#endif
	public VerifyIpAuthCodeWindow()
    {
        InitializeComponent();
        ViewModel.View = this;
        Loaded += VerifyIpAuthCodeWindow_Loaded;
        Unloaded += VerifyIpAuthCodeWindow_Unloaded;
    }

    public VerifyIpAuthCodeWindowViewModel ViewModel
    {
#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif
        get
        {
            return DataContext as VerifyIpAuthCodeWindowViewModel;
        }
    }

    public ValidateResult LoginResult
    {
#if DEBUG
        [MethodImpl(MethodImplOptions.NoInlining)]
#endif
        get => ViewModel?.LoginResult;
    }

    void VerifyIpAuthCodeWindow_Unloaded(object sender, RoutedEventArgs e)
    {
        Messenger.Default.Unregister<Message>(this, PPData_Received);
    }
	
#if DEBUG
	[MethodImpl(MethodImplOptions.NoInlining)]
#endif
    void VerifyIpAuthCodeWindow_Loaded(object sender, RoutedEventArgs e)
    {
        Trace.WriteLine("Anti Fraud Code 認証");

        Messenger.Default.Register<Message>(this, PPData_Received);
        ViewModel?.LoadedCommand?.Execute(null);

        this.PPParamResetTimerStart();
    }

#if DEBUG
    [MethodImpl(MethodImplOptions.NoInlining)]
#endif
    void PPData_Received(Message message)
    {
        switch (message.Event)
        {
            case Message.VerifyIpAuthCodeEvent.FormInitialized:
            {
                this.PPParamResetTimerStart();
                break;
            }
            case Message.VerifyIpAuthCodeEvent.AuthCodeError:
            {
                this.PPParamResetTimerStart();

                this.IpAuthCodeTextBox.Clear();

                break;
            }
            default:
            {
                break;
            }
        }
    }

#if DEBUG
    [MethodImpl(MethodImplOptions.NoInlining)]
#endif
    void PPParamResetTimerStart()
    {
        this.IpAuthCodeTextBox.Focus();
    }

    void MinimizeButton_Click(object sender, RoutedEventArgs e)
    {
        WindowState = WindowState.Minimized;
    }

    void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        this.DialogResult = false;
    }

    void TopView_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        DragMove();
    }

    private void IpAuthCodeTextBox_OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        if (e.Key == System.Windows.Input.Key.Enter)
        {
            e.Handled = true;
        }
    }
}
