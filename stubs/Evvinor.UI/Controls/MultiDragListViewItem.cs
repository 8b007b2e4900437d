// Stand-in for the host program's UI control library: the item container of MultiDragListView with a check state.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Evvinor.UI.Controls
{
    public class MultiDragListViewItem : ListViewItem
    {
        public static readonly DependencyProperty IsItemCheckedProperty =
            DependencyProperty.Register("IsItemChecked", typeof(bool), typeof(MultiDragListViewItem),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsItemCheckedChanged));

        public bool IsItemChecked
        {
            get { return (bool)GetValue(IsItemCheckedProperty); }
            set { SetValue(IsItemCheckedProperty, value); }
        }

        protected override void OnSelected(RoutedEventArgs e)
        {
            base.OnSelected(e);
            SetCurrentValue(IsItemCheckedProperty, true);
        }

        protected override void OnUnselected(RoutedEventArgs e)
        {
            base.OnUnselected(e);
            SetCurrentValue(IsItemCheckedProperty, false);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            MultiDragListView owner = ItemsControl.ItemsControlFromItemContainer(this) as MultiDragListView;
            if (owner != null && owner.DeferClickSelection(this))
            {
                Focus();
                e.Handled = true;
                return;
            }
            base.OnMouseLeftButtonDown(e);
        }

        private static void OnIsItemCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiDragListViewItem item = (MultiDragListViewItem)d;
            bool isChecked = (bool)e.NewValue;
            if (item.IsSelected != isChecked)
            {
                item.SetCurrentValue(IsSelectedProperty, isChecked);
            }
        }
    }
}
