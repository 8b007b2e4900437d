// Stand-in for the host program's UI control library: a spinning-arc busy indicator.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Evvinor.UI.Controls
{
    public class Loading : Control
    {
        private const string ArcPartName = "PART_Arc";

        private RotateTransform _rotation;

        public Loading()
        {
            Focusable = false;
            Template = CreateTemplate();
            IsVisibleChanged += OnIsVisibleChanged;
        }

        public override void OnApplyTemplate()
        {
            StopAnimation();
            base.OnApplyTemplate();
            _rotation = null;
            Ellipse arc = GetTemplateChild(ArcPartName) as Ellipse;
            if (arc != null)
            {
                _rotation = new RotateTransform();
                arc.RenderTransform = _rotation;
            }
            if (IsVisible)
            {
                StartAnimation();
            }
        }

        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory track = new FrameworkElementFactory(typeof(Ellipse));
            track.SetValue(Shape.StrokeProperty, new TemplateBindingExtension(ForegroundProperty));
            track.SetValue(Shape.StrokeThicknessProperty, 4.0);
            track.SetValue(UIElement.OpacityProperty, 0.2);

            FrameworkElementFactory arc = new FrameworkElementFactory(typeof(Ellipse), ArcPartName);
            arc.SetValue(Shape.StrokeProperty, new TemplateBindingExtension(ForegroundProperty));
            arc.SetValue(Shape.StrokeThicknessProperty, 4.0);
            arc.SetValue(Shape.StrokeDashArrayProperty, new DoubleCollection(new double[] { 7, 100 }));
            arc.SetValue(Shape.StrokeDashCapProperty, PenLineCap.Round);
            arc.SetValue(UIElement.RenderTransformOriginProperty, new Point(0.5, 0.5));

            FrameworkElementFactory root = new FrameworkElementFactory(typeof(Grid));
            root.SetValue(FrameworkElement.WidthProperty, 40.0);
            root.SetValue(FrameworkElement.HeightProperty, 40.0);
            root.AppendChild(track);
            root.AppendChild(arc);

            ControlTemplate template = new ControlTemplate(typeof(Loading));
            template.VisualTree = root;
            return template;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                StartAnimation();
            }
            else
            {
                StopAnimation();
            }
        }

        private void StartAnimation()
        {
            if (_rotation == null)
            {
                return;
            }
            DoubleAnimation spin = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1)));
            spin.RepeatBehavior = RepeatBehavior.Forever;
            _rotation.BeginAnimation(RotateTransform.AngleProperty, spin);
        }

        private void StopAnimation()
        {
            if (_rotation != null)
            {
                _rotation.BeginAnimation(RotateTransform.AngleProperty, null);
            }
        }
    }
}
