/*
 * A WPF templated control that shows a list of IMenuItem objects and checks the items that share
 * one Type. ItemsSource becomes the DataContext of the template's ItemsControl once
 * OnApplyTemplate has found that part. A click runs ButtonClickCommand, which raises
 * ButtonClickedEvent and, for items that are not support items, unchecks the other Types and sets
 * SelectedMenuItem. The static _isWork flag stops the SelectedMenuItem callback from re-running
 * the checking logic during that click path. Setting SelectedMenuItem from outside unchecks every
 * item, then checks each item whose Type matches.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Fenberia.Data.Models.Games.Game;
using ElneRex.Events;

namespace ElneRex.Controls
{
    [TemplatePart(Name = "PART_ItemsControl", Type = typeof(ItemsControl))]
    public class MenuBox : Control, IDisposable
    {
        private static string PART_ItemsControlName = "PART_ItemsControl";
        /// <summary>
        /// Null until a template containing PART_ItemsControl is applied, and null again if a later
        /// template lacks it.
        /// </summary>
        private ItemsControl _itemsControl;

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(IEnumerable), typeof(MenuBox), new PropertyMetadata(default(IEnumerable), ItemsSourceChanged));

        public static readonly DependencyProperty ItemClickCommandProperty = DependencyProperty.Register(
            nameof(ItemClickCommand), typeof(ICommand), typeof(MenuBox), new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty SelectedMenuItemProperty = DependencyProperty.Register(
            "SelectedMenuItem", typeof(IMenuItem), typeof(MenuBox), new PropertyMetadata(default(IMenuItem), SelectedMenuItemChanged));

        static MenuBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MenuBox), new FrameworkPropertyMetadata(typeof(MenuBox)));
        }

        public MenuBox()
        {
        }

        public IMenuItem SelectedMenuItem
        {
            get { return (IMenuItem)GetValue(SelectedMenuItemProperty); }
            set { SetValue(SelectedMenuItemProperty, value); }
        }

        public ICommand ButtonClickCommand { get; set; }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public ICommand ItemClickCommand
        {
            get { return (ICommand)GetValue(ItemClickCommandProperty); }
            set { SetValue(ItemClickCommandProperty, value); }
        }

        public void Dispose()
        {
        }
        public event EventHandler<ButtonClickedEventArg> ButtonClickedEvent;

        private static bool _isWork;
        private static void SelectedMenuItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var menuBox = (MenuBox)d;
            var menuItem = e.NewValue as IMenuItem;
            // A null selection returns early, so every IsChecked flag is left as it was.
            if (menuItem == null) return;

            // The flag is static, so it is true while any MenuBox instance runs
            // ExecuteClickCommand.
            if (_isWork) return;

            if (menuBox.ItemsSource == null) return;

            // The assignment inside Select runs only because Count enumerates the query, and the
            // count is discarded. Cast throws if an element is not an IMenuItem.
            menuBox.ItemsSource.Cast<IMenuItem>().Select(m => new { Item = m, Selected = m.IsChecked = false }).Select(dummy => dummy.Item).Count();

            menuBox.ItemsSource.Cast<IMenuItem>().Where(m => m.Type == menuItem.Type).Select(m => m.IsChecked = true).Count();
        }

        private static void ItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var menuBox = (MenuBox)d;
            if (menuBox._itemsControl != null)
                menuBox._itemsControl.DataContext = null;
            // Before the template is applied this does nothing, and OnApplyTemplate assigns the
            // DataContext later.
            menuBox.ItemsControlNotifyPropertyChanged();
        }

        private void ItemsControlNotifyPropertyChanged()
        {
            if (_itemsControl == null)
                return;
            _itemsControl.DataContext = ItemsSource;
        }

        public override void OnApplyTemplate()
        {
            _itemsControl = GetTemplateChild(PART_ItemsControlName) as ItemsControl;
            if (_itemsControl == null) return;

            // If the template has no PART_ItemsControl, this line is never reached and
            // ButtonClickCommand stays null.
            ButtonClickCommand = new RelayCommand<IMenuItem>(ExecuteClickCommand);
            ItemsControlNotifyPropertyChanged();
        }

        protected virtual void OnButtonClickedEvent(IMenuItem clickedItem)
        {
            var e = new ButtonClickedEventArg();
            e.ClickedMenuItem = clickedItem;
            ButtonClickedEvent?.Invoke(this, e);
        }

        private void ExecuteClickCommand(IMenuItem d)
        {
            // Contains uses default equality, so d must be an element of ItemsSource.
            if (ItemsSource == null || !ItemsSource.Cast<IMenuItem>().Any() || !ItemsSource.Cast<IMenuItem>().Contains(d))
                return;

            OnButtonClickedEvent(d);

            // Support items still raise the event but change no checked state and no
            // SelectedMenuItem.
            if (d.IsSupport)
                return;

            ItemsSource.Cast<IMenuItem>().Where(i => i.Type != d.Type).Select(o => new { Menu = o, Selected = o.IsChecked = false }).Select(o => o.Menu).Count();
            // Setting SelectedMenuItem calls SelectedMenuItemChanged synchronously, and the flag
            // makes that callback return early.
            _isWork = true;
            // The result cannot be null because d itself matches. It takes the first item of d's
            // Type: with A and B both of Type 1, clicking B selects and checks A, and B keeps its
            // previous IsChecked.
            SelectedMenuItem = ItemsSource.Cast<IMenuItem>().Where(i => i.Type == d.Type).FirstOrDefault();
            SelectedMenuItem.IsChecked = true;

            _isWork = false;
        }
    }
}
