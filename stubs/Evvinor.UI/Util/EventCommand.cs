// Stand-in for the host program's UI control library: attached properties that run commands on element events.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Evvinor.UI.Util
{
    /// <summary>
    /// Attached ICommand properties subscribe a handler to Loaded, MouseDoubleClick or
    /// PreviewMouseLeftButtonUp when set, first unsubscribing so each change leaves at most one
    /// subscription, and setting null only unsubscribes. When the event fires, the handler reads
    /// the current command and runs it only if CanExecute passes, passing the element for Loaded
    /// and the mouse event arguments for the other two.
    /// </summary>
    public static class EventCommand
    {
        public static readonly DependencyProperty LoadedProperty =
            DependencyProperty.RegisterAttached("Loaded", typeof(ICommand), typeof(EventCommand),
                new PropertyMetadata(null, OnLoadedChanged));

        public static readonly DependencyProperty MouseDoubleClickProperty =
            DependencyProperty.RegisterAttached("MouseDoubleClick", typeof(ICommand), typeof(EventCommand),
                new PropertyMetadata(null, OnMouseDoubleClickChanged));

        public static readonly DependencyProperty PreviewMouseLeftButtonUpProperty =
            DependencyProperty.RegisterAttached("PreviewMouseLeftButtonUp", typeof(ICommand), typeof(EventCommand),
                new PropertyMetadata(null, OnPreviewMouseLeftButtonUpChanged));

        public static ICommand GetLoaded(FrameworkElement element)
        {
            return (ICommand)element.GetValue(LoadedProperty);
        }

        public static void SetLoaded(FrameworkElement element, ICommand value)
        {
            element.SetValue(LoadedProperty, value);
        }

        public static ICommand GetMouseDoubleClick(Control element)
        {
            return (ICommand)element.GetValue(MouseDoubleClickProperty);
        }

        public static void SetMouseDoubleClick(Control element, ICommand value)
        {
            element.SetValue(MouseDoubleClickProperty, value);
        }

        public static ICommand GetPreviewMouseLeftButtonUp(UIElement element)
        {
            return (ICommand)element.GetValue(PreviewMouseLeftButtonUpProperty);
        }

        public static void SetPreviewMouseLeftButtonUp(UIElement element, ICommand value)
        {
            element.SetValue(PreviewMouseLeftButtonUpProperty, value);
        }

        private static void OnLoadedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = d as FrameworkElement;
            if (element != null)
            {
                element.Loaded -= Element_Loaded;
                if (e.NewValue != null)
                {
                    element.Loaded += Element_Loaded;
                }
            }
        }

        private static void OnMouseDoubleClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Control control = d as Control;
            if (control != null)
            {
                control.MouseDoubleClick -= Control_MouseDoubleClick;
                if (e.NewValue != null)
                {
                    control.MouseDoubleClick += Control_MouseDoubleClick;
                }
            }
        }

        private static void OnPreviewMouseLeftButtonUpChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = d as UIElement;
            if (element != null)
            {
                element.PreviewMouseLeftButtonUp -= Element_PreviewMouseLeftButtonUp;
                if (e.NewValue != null)
                {
                    element.PreviewMouseLeftButtonUp += Element_PreviewMouseLeftButtonUp;
                }
            }
        }

        private static void Element_Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            Execute(GetLoaded(element), element);
        }

        private static void Control_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Execute(GetMouseDoubleClick((Control)sender), e);
        }

        private static void Element_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Execute(GetPreviewMouseLeftButtonUp((UIElement)sender), e);
        }

        private static void Execute(ICommand command, object parameter)
        {
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
