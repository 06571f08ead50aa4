/*
 * Picks a menu box item's template by the item's IsMenuExternal flag. A set flag selects
 * ExternalTemplate, and otherwise the selector returns InternalTemplate.
 */
using Fenberia.Data;
using Fenberia.Data.Models.Games.Game;
using System.Windows;
using System.Windows.Controls;

namespace ElneRex.Selectors
{
    public class MenuBoxItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate InternalTemplate { get; set; }

        public DataTemplate ExternalTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var buttonInfo = item as IMenuItem;
            // Any item that does not implement IMenuItem gets null rather than either template.
            if (buttonInfo == null)
            {
                return null;
            }

            // If the chosen template property was never assigned, null is returned, the same
            // result as for a non-IMenuItem.
            if (buttonInfo.IsMenuExternal)
            {
                return ExternalTemplate;
            }

            return InternalTemplate;
        }
    }
}
