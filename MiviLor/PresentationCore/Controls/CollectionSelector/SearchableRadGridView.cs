using Telerik.Windows.Controls;

namespace TELTATRA.PresentationCore.Controls.CollectionSelector
{
    /// <summary>
    /// The grid the product's windows list their items in.
    /// </summary>
    public class SearchableRadGridView : RadGridView
    {
    }
}
