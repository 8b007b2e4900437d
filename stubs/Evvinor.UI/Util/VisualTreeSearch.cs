// Stand-in for the host program's UI control library: ancestor search through the visual and logical trees.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Evvinor.UI.Util
{
    /// <summary>
    /// Returns the element or nearest ancestor of the type, climbing visual, else content, else
    /// logical parents; a null type gives null.
    /// </summary>
    public static class VisualTreeSearch
    {
        public static DependencyObject FindByParentType(DependencyObject element, Type type)
        {
            if (type == null)
            {
                return null;
            }
            DependencyObject current = element;
            while (current != null)
            {
                if (type.IsInstanceOfType(current))
                {
                    return current;
                }
                current = GetParent(current);
            }
            return null;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            if (element is Visual || element is Visual3D)
            {
                return VisualTreeHelper.GetParent(element);
            }
            ContentElement contentElement = element as ContentElement;
            if (contentElement != null)
            {
                DependencyObject parent = ContentOperations.GetParent(contentElement);
                if (parent != null)
                {
                    return parent;
                }
            }
            return LogicalTreeHelper.GetParent(element);
        }
    }
}
