using System.Collections.ObjectModel;
using Fenberia.Data.Models;

namespace Fenberia.Controls.ResourceCollections
{
    /// <summary>
    /// A bindable list of language resource entries (code/name or key/value pairs).
    /// </summary>
    public class LanguageResourceCollection : ObservableCollection<CommonData>
    {
    }
}
