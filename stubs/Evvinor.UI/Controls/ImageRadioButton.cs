// Stand-in for the host program's UI control library: a radio button styled with images by the host theme.
using System.Windows.Controls;

namespace Evvinor.UI.Controls
{
    public class ImageRadioButton : RadioButton
    {
    }
}
