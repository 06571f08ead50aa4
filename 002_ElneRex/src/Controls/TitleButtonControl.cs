/*
 * Button whose template may contain a title text block. The title string is passed to the
 * localization manager and shown translated, or shown unchanged when the lookup is empty. The
 * block is collapsed when the title is empty. Both a title change and template application call
 * the same update method, so the title shows correctly whichever happens first.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElneRex.Controls
{
    [TemplatePart( Name = "PART_Title", Type = typeof( TextBlock ) )]
    public class TitleButtonControl : Button
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register( "Title", typeof( string ), typeof( TitleButtonControl ), new PropertyMetadata( TitleChanged ) );

        internal static string PartTitleName;

        internal TextBlock TitleBlock;

        static TitleButtonControl()
        {
            // Points the control at a default style keyed to this type instead of the plain Button
            // style.
            DefaultStyleKeyProperty.OverrideMetadata( typeof( TitleButtonControl ), new FrameworkPropertyMetadata( typeof( TitleButtonControl ) ) );
        }

        public TitleButtonControl()
        {
        }

        public string Title
        {
            get { return (string) GetValue( TitleProperty ); }
            set { SetValue( TitleProperty, value ); }
        }

        private static void TitleChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( (TitleButtonControl) d ).OnTitleChanged();
        }

        private void OnTitleChanged()
        {
            // The title can be set before the template is applied; in that case the update waits
            // until OnApplyTemplate runs.
            if( TitleBlock == null )
                return;

            TitleBlock.Visibility = string.IsNullOrEmpty( Title ) ? Visibility.Collapsed : Visibility.Visible;

            dynamic localized = LocalizationManager.GetString(Title);
            TitleBlock.Text = string.IsNullOrEmpty( localized ) ? Title : localized;
        }

        public override void OnApplyTemplate()
        {
            TitleBlock = GetTemplateChild( "PART_Title" ) as TextBlock;
            OnTitleChanged();
        }
    }
}
