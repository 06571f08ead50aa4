/*
 * Holds the bindable state of the settings window: update and install options, device and widget
 * toggles, broadcast quality, microphone and webcam choices with their candidate lists, hotkey
 * text with its edit flags, and widget rectangles. Each value property keeps its value in a
 * backing field and writes through the MvvmLight Set helper, which stores the new value and raises
 * PropertyChanged for that property only when the new value differs from the current one. The
 * command properties are plain auto-properties with no change notification, so they must be
 * assigned before a view binds to them, or the view keeps the value it read first.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Fenberia.Data.Models;
using GalaSoft.MvvmLight;

namespace ElneRex.ViewModels
{
    /// <summary>
    /// Setting画面のViewModelです。
    /// </summary>
    public partial class SettingWindowViewModel : WindowViewModelBase
    {
        /// <summary>
        /// 自動更新の有無プロパティ。自動更新を行うかを指定します。
        /// </summary>
        public bool IsAutoUpdate
        {
            get => isAutoUpdate;
            // Set receives the property as an expression, so the raised name follows the property
            // itself; assigning true while the flag is already true raises nothing.
            set => Set(() => IsAutoUpdate, ref isAutoUpdate, value);
        }
        /// <summary>
        /// インストール先。
        /// </summary>
        public string InstallPath
        {
            get => installPath;
            set => Set(() => InstallPath, ref installPath, value);
        }
        /// <summary>
        /// ダウンロード先。
        /// </summary>
        public string DownloadPath
        {
            get => downloadPath;
            set
            {
                // The block body behaves like the expression-bodied setters; Set's bool result,
                // true only when the value changed, is discarded here.
                Set(() => DownloadPath, ref downloadPath, value);
            }
        }
        /// <summary>
        /// 「初期化する」ボタン「一般設定」を押した際に走るイベント
        /// </summary>
        public ICommand ResetNormalSettingsCommand { get; set; }

        /// <summary>
        /// 「ゲーム初期化」ボタンを押した際に走るイベント
        /// </summary>
        public ICommand ResetGameSettingsCommand { get; set; }

        /// <summary>
        /// 「」リンクボタンを押し使用許諾書ページに飛ばす
        /// </summary>
        public ICommand NavigateOpenSourceLicenseUrlCommand { get; set; }

        /// <summary>
        /// 選択されたタブインデックスプロパティ。
        /// </summary>
        public int SelectedTabIndex
        {
            get => selectedTabIndex;
            // No range check is made here: any int, such as -1, is stored and announced as it is.
            set => Set(() => SelectedTabIndex, ref selectedTabIndex, value);
        }

        /// <summary>
        /// ネットカフェモードの場合はtrue
        /// </summary>
        public bool IsInternetCafe
        {
            get => isInternetCafe;
            set => Set(() => IsInternetCafe, ref isInternetCafe, value);
        }

        /// <summary>
        /// 外部アカウントでログインしているかどうか
        /// </summary>
        public bool IsExternalAccount
        {
            get => isExternalAccount;
            // This flag is stored as given; nothing here ties it to IsInternetCafe or any other
            // flag.
            set => Set(() => IsExternalAccount, ref isExternalAccount, value);
        }

        /// <summary>
        /// マイクデバイスを利用するかどうか
        /// </summary>
        public bool UseMicrophone
        {
            get => useMicrophone;
            set => Set(() => UseMicrophone, ref useMicrophone, value);
        }

        /// <summary>ウェブカメラデバイスを利用するかどうか</summary>
        public bool UseWebcam
        {
            get => useWebcam;
            set => Set(() => UseWebcam, ref useWebcam, value);
        }

        /// <summary>ライブチャットを利用するかどうか</summary>
        public bool UseLiveChatView
        {
            get => useLiveChatView;
            set => Set(() => UseLiveChatView, ref useLiveChatView, value);
        }

        /// <summary>
        /// クロマキーを利用するかどうか
        /// </summary>
        public bool UseChromaKey
        {
            get => useChromaKey;
            set => Set(() => UseChromaKey, ref useChromaKey, value);
        }

        /// <summary>
        /// arcオーバーレイホットキー
        /// </summary>
        public bool IsUseOverlayHotkey
        {
            get => isUseOverlayHotkey;
            set => Set(() => IsUseOverlayHotkey, ref isUseOverlayHotkey, value);
        }

        /// <summary>
        /// 配信品質リスト
        /// </summary>
        public IList<CommonData> SettingBroadcastingQualities
        {
            get => settingBroadcastingQualities;
            // Items added to or removed from the current list never pass through this setter, so
            // only assigning a different list instance can raise PropertyChanged for
            // SettingBroadcastingQualities.
            set => Set(() => SettingBroadcastingQualities, ref settingBroadcastingQualities, value);
        }

        /// <summary>
        /// 選択されている配信品質
        /// </summary>
        public CommonData SelectedQuality
        {
            get => selectedQuality;
            // Nothing in this setter checks that the chosen item belongs to
            // SettingBroadcastingQualities, and replacing the list does not clear or change this
            // selection.
            set => Set(() => SelectedQuality, ref selectedQuality, value);
        }

        /// <summary>
        /// 配信ホットキー変更ボタン
        /// </summary>
        public ICommand ChangStartHotkeyCommand { get; set; }

        /// <summary>
        /// 配信開始のホットキー
        /// </summary>
        public string BroadcastingStartHotkey
        {
            get => broadcastingStartHotkey;
            // Strings compare by value, so assigning a new string with the same text as the
            // current hotkey raises no notification.
            set => Set(() => BroadcastingStartHotkey, ref broadcastingStartHotkey, value);
        }

        /// <summary>
        /// 配信開始ホットキー変更時に押すボタン
        /// </summary>
        public bool IsEnableStartHotkeyTextBox
        {
            get => isEnableStartHotkeyTextBox;
            // This flag and BroadcastingStartHotkey are stored separately; setting one neither
            // changes nor announces the other.
            set => Set(() => IsEnableStartHotkeyTextBox, ref isEnableStartHotkeyTextBox, value);
        }
        
        /// <summary>
        /// 配信終了時に押すボタン
        /// </summary>        
        public string BroadcastingCloseHotkey
        {
            get => broadcastingCloseHotkey;
            set => Set(() => BroadcastingCloseHotkey, ref broadcastingCloseHotkey, value);
        }
        /// <summary>
        /// ホットキー設定をキャンセル
        /// </summary>
        public ICommand CancelChangeStartHotkeyCommand { get; set; }

        /// <summary>
        /// 配信終了時ホットキー変更時に押すボタン
        /// </summary>
        public bool IsEnableCloseHotkeyTextBox
        {
            get => isEnableCloseHotkeyTextBox;
            // This flag and BroadcastingCloseHotkey are independent values, so each must be set on
            // its own.
            set => Set(() => IsEnableCloseHotkeyTextBox, ref isEnableCloseHotkeyTextBox, value);
        }

        /// <summary>
        /// 配信終了ホットキー変更ボタン
        /// </summary>
        public ICommand ChangCloseHotkeyCommand { get; set; }

        /// <summary>
        /// 配信終了ホットキー設定をキャンセル
        /// </summary>
        public ICommand CancelChangeCloseHotkeyCommand { get; set; }

        /// <summary>
        ///  「初期化する」ボタン「配信設定」を押した際に走るイベント
        /// </summary>
        public ICommand ResetBroadcastingSettingsCommand { get; set; }

        /// <summary>
        /// 配信マイクリスト
        /// </summary>
        public IList<CommonData> SettingBroadcastingMicrophones
        {
            get => settingBroadcastingMicrophones;
            // As with the quality list, in-place edits to this list are not announced; assign a
            // new list instead.
            set => Set(() => SettingBroadcastingMicrophones, ref settingBroadcastingMicrophones, value);
        }

        /// <summary>
        /// 選択された配信マイク
        /// </summary>
        public CommonData SelectedMicrophone
        {
            get => selectedMicrophone;
            // The selection is not checked against SettingBroadcastingMicrophones and may be null.
            set => Set(() => SelectedMicrophone, ref selectedMicrophone, value);
        }

        /// <summary>
        /// ウェブカメラリスト
        /// </summary>
        public IList<CommonData> SettingBroadcastingWebcams
        {
            get => settingBroadcastingWebcams;
            set => Set(() => SettingBroadcastingWebcams, ref settingBroadcastingWebcams, value);
        }

        /// <summary>
        /// 選択された配信ウェブカメラ
        /// </summary>
        public CommonData SelectedWebcam
        {
            get => selectedWebcam;
            set => Set(() => SelectedWebcam, ref selectedWebcam, value);
        }

        /// <summary>
        /// webcamの描画領域（サイズ）
        /// </summary>
        public Rect WebcamWidgetRect
        {
            get => webcamWidgetRect;
            // Rect is a value type and is compared by its X, Y, Width and Height, so assigning
            // (0,0,320,240) again raises nothing, while changing only Width to 400 raises
            // PropertyChanged for WebcamWidgetRect.
            set => Set(() => WebcamWidgetRect, ref webcamWidgetRect, value);
        }

        /// <summary>
        /// ライブチャットの描画領域（サイズ）
        /// </summary>
        public Rect LiveChatWidgetRect
        {
            get => liveChatWidgetRect;
            // The getter returns a copy of the Rect, so changing fields on that copy leaves the
            // stored rectangle as it was; assign a whole new Rect to change it.
            set => Set(() => LiveChatWidgetRect, ref liveChatWidgetRect, value);
        }
    }
}
