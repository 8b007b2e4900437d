// Stand-in for the host program's UI control library: a style selector that looks its style up by resource key.
using System.Windows;
using System.Windows.Controls;

namespace Evvinor.UI.Controls
{
    public class MdiStyleSelector : StyleSelector
    {
        public string StyleKey { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (element == null || string.IsNullOrEmpty(StyleKey))
            {
                return null;
            }
            return element.TryFindResource(StyleKey) as Style;
        }
    }
}
