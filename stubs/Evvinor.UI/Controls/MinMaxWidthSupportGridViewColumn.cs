// Stand-in for the host program's UI control library: a sortable grid view column whose width stays within limits.
using System;
using System.Windows;

namespace Evvinor.UI.Controls
{
    public class MinMaxWidthSupportGridViewColumn : SortableGridViewColumn
    {
        private double _minWidth = 0;
        private double _maxWidth = double.PositiveInfinity;

        public double MinWidth
        {
            get { return _minWidth; }
            set
            {
                _minWidth = value;
                ClampWidth();
            }
        }

        public double MaxWidth
        {
            get { return _maxWidth; }
            set
            {
                _maxWidth = value;
                ClampWidth();
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == WidthProperty)
            {
                ClampWidth();
            }
        }

        private void ClampWidth()
        {
            double width = Width;
            if (double.IsNaN(width))
            {
                return;
            }
            double clamped = Math.Max(_minWidth, Math.Min(_maxWidth, width));
            if (clamped != width)
            {
                SetCurrentValue(WidthProperty, clamped);
            }
        }
    }
}
