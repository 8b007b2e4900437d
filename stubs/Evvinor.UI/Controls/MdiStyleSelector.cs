// Stand-in for the host program's UI control library: the style selector type of the host's MDI
// lists (the page names the type only).
using System.Windows.Controls;

namespace Evvinor.UI.Controls
{
    public class MdiStyleSelector : StyleSelector
    {
    }
}
