/*
 * Picks a button's content template from a CommonData item. A Key equal to "IsRefreshing" selects
 * LiveTemplate, and any other key selects TestTemplate.
 */
using Fenberia.Data.Models;
using System.Windows;
using System.Windows.Controls;

namespace ElneRex.Selectors
{
    public class ButtonContentTemplateSelector : DataTemplateSelector
    {
        public DataTemplate LiveTemplate { get; set; }

        public DataTemplate TestTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var commonData = item as CommonData;
            // Any item that is not CommonData gets null instead of either template.
            if (commonData == null)
            {
                return null;
            }
            
            // The Key is dereferenced here, so a null Key would throw.
            if(commonData.Key.Equals("IsRefreshing"))
            {
                return LiveTemplate;
            }
        
            return TestTemplate;
        }
    }
}
