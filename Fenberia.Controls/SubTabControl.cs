using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Fenberia.Controls
{
    /// <summary>
    /// A row of sub tabs; each tab has a key, which its window uses as the name of the visual state
    /// shown for that tab.
    /// </summary>
    public class SubTabControl : TabControl
    {
        /// <summary>The tabs in their order.</summary>
        public IList<SubTabItem> AllItems => Items.OfType<SubTabItem>().ToList();
    }

    /// <summary>A tab of a <see cref="SubTabControl"/>.</summary>
    public class SubTabItem : TabItem
    {
        public object Key { get; set; }
    }
}
