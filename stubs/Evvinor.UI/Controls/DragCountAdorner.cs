// Stand-in for the host program's UI control library: the badge that shows how many list items are being dragged.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Evvinor.UI.Controls
{
    internal sealed class DragCountAdorner : Adorner
    {
        private const double PointerOffset = 16;

        private readonly Border _badge;
        private readonly TextBlock _text;
        private Point _position;

        public DragCountAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            IsHitTestVisible = false;
            Visibility = Visibility.Collapsed;

            _text = new TextBlock();
            _text.Foreground = Brushes.White;
            _text.Margin = new Thickness(6, 2, 6, 2);

            _badge = new Border();
            _badge.Background = new SolidColorBrush(Color.FromArgb(0xCC, 0x20, 0x20, 0x20));
            _badge.CornerRadius = new CornerRadius(3);
            _badge.Child = _text;
            AddVisualChild(_badge);
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        public void Update(int count, Point position)
        {
            _text.Text = count == 1 ? "1 item" : string.Format(CultureInfo.CurrentCulture, "{0} items", count);
            _position = position;
            Visibility = Visibility.Visible;
            InvalidateArrange();
        }

        public void Hide()
        {
            Visibility = Visibility.Collapsed;
        }

        protected override Visual GetVisualChild(int index)
        {
            return _badge;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _badge.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Point origin = new Point(_position.X + PointerOffset, _position.Y + PointerOffset);
            _badge.Arrange(new Rect(origin, _badge.DesiredSize));
            return finalSize;
        }
    }
}
