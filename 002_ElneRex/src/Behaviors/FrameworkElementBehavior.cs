/*
 * Runs a bound command when Enter is pressed on any FrameworkElement. Attaching hooks KeyDown,
 * except inside a designer, and detaching unhooks it. The handler acts only when EnterCommand is
 * set and the key is Enter, and it passes EnterCommandParameter to both CanExecute and Execute.
 */
using System.Windows;
using System.Windows.Input;
using ElneRex.Extensions;

namespace ElneRex.Behaviors
{
    public class FrameworkElementBehavior : System.Windows.Interactivity.Behavior<FrameworkElement>
    {
        /// <summary>
        /// Enter Command property definition
        /// </summary>
        public static readonly DependencyProperty EnterCommandProperty = DependencyProperty.Register(
            nameof(EnterCommand), typeof(ICommand),
            typeof(FrameworkElementBehavior),
            new PropertyMetadata(null));

        /// <summary>
        /// Enter command parameter property definition
        /// </summary>
        public static readonly DependencyProperty EnterCommandParameterProperty =
            DependencyProperty.Register(nameof(EnterCommandParameter), typeof(object),
                typeof(FrameworkElementBehavior),
                new PropertyMetadata(null));
        
        private bool isExecuteCommandWithEnterKey;

        /// <summary>
        /// Stored and returned, but the key handling shown below does not read it.
        /// </summary>
        public bool IsExecuteCommandWithEnterKey
        {
            get => isExecuteCommandWithEnterKey;
            set => isExecuteCommandWithEnterKey = value;
        }

        /// <summary>
        /// Gets or sets the Enter button command property
        /// </summary>
        public ICommand EnterCommand
        {
            get => (ICommand)GetValue(EnterCommandProperty);
            set => SetValue(EnterCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the Enter button command parameter property
        /// </summary>
        public object EnterCommandParameter
        {
            get => GetValue(EnterCommandParameterProperty);
            set => SetValue(EnterCommandParameterProperty, value);
        }
        
        protected override void OnAttached()
        {
            // In a designer the KeyDown handler is never attached, so Enter does nothing there.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            
            AssociatedObject.KeyDown += AssociatedObject_KeyDown;
        }

        private void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
        {
            // With no command bound, every key is ignored.
            if (EnterCommand != null)
            {
                if (e.Key == Key.Enter)
                {
                    // Execute runs only when CanExecute agrees for the same parameter; the event
                    // is not marked handled, so the key press keeps routing either way.
                    if (EnterCommand.CanExecute(EnterCommandParameter))
                    {
                        EnterCommand.Execute(EnterCommandParameter);
                    }
                }
            }
        }

        protected override void OnDetaching()
        {
            AssociatedObject.KeyDown -= AssociatedObject_KeyDown;
        }
    }
}
