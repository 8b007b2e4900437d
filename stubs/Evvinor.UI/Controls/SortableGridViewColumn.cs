// Stand-in for the host program's UI control library: a grid view column that carries its header text for lookups.
using System.Windows.Controls;

namespace Evvinor.UI.Controls
{
    public class SortableGridViewColumn : GridViewColumn
    {
        public string HeaderInfo { get; set; }
    }
}
