// Stand-in for the host program's UI control library: a sortable list whose selected items are dragged out together.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Evvinor.UI.Controls
{
    public class MultiDragListView : SortableListView
    {
        public static readonly DependencyProperty CurrentViewTypeProperty =
            DependencyProperty.Register("CurrentViewType", typeof(ViewType), typeof(MultiDragListView),
                new FrameworkPropertyMetadata(ViewType.NONE, OnCurrentViewTypeChanged));

        public static readonly RoutedEvent ApplyGroupingStyleEvent =
            EventManager.RegisterRoutedEvent("ApplyGroupingStyle", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MultiDragListView));

        private MultiDragListViewItem _dragCandidate;
        private MultiDragListViewItem _deferredItem;
        private Point _dragStart;
        private bool _isDragging;
        private int _dragCount;
        private DragCountAdorner _dragAdorner;

        public ViewType CurrentViewType
        {
            get { return (ViewType)GetValue(CurrentViewTypeProperty); }
            set { SetValue(CurrentViewTypeProperty, value); }
        }

        public event RoutedEventHandler ApplyGroupingStyle
        {
            add { AddHandler(ApplyGroupingStyleEvent, value); }
            remove { RemoveHandler(ApplyGroupingStyleEvent, value); }
        }

        public void CreateGroupTilePanelDragAdorner()
        {
            if (_dragAdorner != null)
            {
                AdornerLayer oldLayer = VisualTreeHelper.GetParent(_dragAdorner) as AdornerLayer;
                if (oldLayer != null)
                {
                    oldLayer.Remove(_dragAdorner);
                }
                _dragAdorner = null;
            }

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null)
            {
                _dragAdorner = new DragCountAdorner(this);
                layer.Add(_dragAdorner);
            }
        }

        /// <summary>
        /// Called by an item on a plain press: when it is part of a multi-selection its click
        /// selection waits for the button release, so the selection survives a drag.
        /// </summary>
        internal bool DeferClickSelection(MultiDragListViewItem item)
        {
            if (item != _dragCandidate || SelectedItems.Count < 2 || Keyboard.Modifiers != ModifierKeys.None)
            {
                return false;
            }
            _deferredItem = item;
            return true;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MultiDragListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MultiDragListViewItem;
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            _deferredItem = null;
            _dragCandidate = null;
            MultiDragListViewItem item = ContainerFromElement(e.OriginalSource as DependencyObject) as MultiDragListViewItem;
            if (item != null && item.IsSelected)
            {
                _dragCandidate = item;
                _dragStart = e.GetPosition(this);
            }
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (_dragCandidate == null || _isDragging)
            {
                return;
            }
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                _dragCandidate = null;
                _deferredItem = null;
                return;
            }

            Vector moved = e.GetPosition(this) - _dragStart;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            _dragCandidate = null;
            _deferredItem = null;
            if (SelectedItems.Count > 0)
            {
                StartDrag();
                e.Handled = true;
            }
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            MultiDragListViewItem item = _deferredItem;
            _deferredItem = null;
            _dragCandidate = null;
            if (item != null)
            {
                SelectOnly(item);
            }
        }

        protected override void OnPreviewDragOver(DragEventArgs e)
        {
            base.OnPreviewDragOver(e);
            if (_isDragging && _dragAdorner != null && e.Data.GetDataPresent(typeof(MultiDragListView).FullName))
            {
                _dragAdorner.Update(_dragCount, e.GetPosition(this));
            }
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            base.OnDragLeave(e);
            Point position = e.GetPosition(this);
            bool inside = position.X >= 0 && position.Y >= 0 && position.X < ActualWidth && position.Y < ActualHeight;
            if (_dragAdorner != null && !inside)
            {
                _dragAdorner.Hide();
            }
        }

        private static void OnCurrentViewTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiDragListView listView = (MultiDragListView)d;
            if ((ViewType)e.NewValue != ViewType.THUMBNAIL)
            {
                // Groups belong to the thumbnail view: the other views show the items flat.
                listView.GroupStyle.Clear();
                listView.Items.GroupDescriptions.Clear();
            }
            listView.RaiseEvent(new RoutedEventArgs(ApplyGroupingStyleEvent, listView));
        }

        private void StartDrag()
        {
            List<object> items = new List<object>(SelectedItems.Count);
            foreach (object item in SelectedItems)
            {
                items.Add(item);
            }
            DataObject data = new DataObject(typeof(MultiDragListView).FullName, items);

            if (_dragAdorner == null)
            {
                CreateGroupTilePanelDragAdorner();
            }
            if (IsMouseCaptureWithin)
            {
                Mouse.Capture(null);
            }

            _dragCount = items.Count;
            _isDragging = true;
            try
            {
                DragDrop.DoDragDrop(this, data, DragDropEffects.Copy);
            }
            finally
            {
                _isDragging = false;
                if (_dragAdorner != null)
                {
                    _dragAdorner.Hide();
                }
            }
        }

        private void SelectOnly(MultiDragListViewItem container)
        {
            object item = ItemContainerGenerator.ItemFromContainer(container);
            if (item == DependencyProperty.UnsetValue)
            {
                return;
            }
            SetSelectedItems(new object[] { item });
            AnchorItem = item;
        }
    }
}
