/*
 * Lets a binding supply the FlowDocument that a RichTextBox displays. Each change to
 * BindableDocument pushes the new document into the attached box, and attaching pushes any value
 * already set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ElneRex.Behaviors
{
    public class RichTextBoxBehavior : System.Windows.Interactivity.Behavior<RichTextBox>
    {
        public RichTextBoxBehavior()
            : base()
        {
        }
        /// <summary>
        /// Registered with RegisterAttached, but read and written through GetValue/SetValue on the
        /// behavior itself.
        /// </summary>
        public static readonly DependencyProperty BindableDocumentProperty =
           DependencyProperty.RegisterAttached("BindableDocument"
                                              , typeof(FlowDocument)
                                              , typeof(RichTextBoxBehavior)
                                              , new PropertyMetadata(BindableDocumentChanged));
        public FlowDocument BindableDocument
        {
            get { return (FlowDocument)GetValue(BindableDocumentProperty); }
            set { SetValue(BindableDocumentProperty, value); }
        }
        static void BindableDocumentChanged(DependencyObject d
                                           , DependencyPropertyChangedEventArgs e)
        {
            ((RichTextBoxBehavior)d).RefreshDocumentFields();
        }
        void RefreshDocumentFields()
        {
            var target = AssociatedObject;
            // A change that arrives before attachment is dropped here; OnAttached applies it
            // later.
            if (target == null)
                return;

            FlowDocument doc = BindableDocument;
            // Clearing the binding to null gives the box a new, empty document.
            target.Document = doc ?? new FlowDocument();
        }
        protected override void OnAttached()
        {
            base.OnAttached();
            // When nothing is bound yet, the box keeps the document it already had.
            if (BindableDocument != null)
                RefreshDocumentFields();
        }
        protected override void OnDetaching()
        {
            base.OnDetaching();
        }
    }
}
