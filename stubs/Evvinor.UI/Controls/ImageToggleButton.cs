// Stand-in for the host program's UI control library: a toggle button drawn as an image with a highlight border.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Evvinor.UI.Controls
{
    public class ImageToggleButton : ToggleButton
    {
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(ImageToggleButton),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

        private static ControlTemplate _defaultTemplate;

        public ImageToggleButton()
        {
            Template = GetDefaultTemplate();
        }

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        private static ControlTemplate GetDefaultTemplate()
        {
            if (_defaultTemplate != null)
            {
                return _defaultTemplate;
            }

            FrameworkElementFactory image = new FrameworkElementFactory(typeof(Image));
            image.SetValue(Image.SourceProperty, new TemplateBindingExtension(ImageSourceProperty));
            image.SetValue(Image.StretchProperty, Stretch.Uniform);

            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border), "PART_Border");
            border.SetValue(Border.BackgroundProperty, Brushes.Transparent);
            border.SetValue(Border.BorderBrushProperty, Brushes.Transparent);
            border.SetValue(Border.BorderThicknessProperty, new Thickness(2));
            border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));
            border.AppendChild(image);

            Trigger mouseOver = new Trigger();
            mouseOver.Property = IsMouseOverProperty;
            mouseOver.Value = true;
            mouseOver.Setters.Add(new Setter(Border.BorderBrushProperty, Brushes.LightSkyBlue, "PART_Border"));

            Trigger isChecked = new Trigger();
            isChecked.Property = IsCheckedProperty;
            isChecked.Value = true;
            isChecked.Setters.Add(new Setter(Border.BorderBrushProperty, Brushes.DodgerBlue, "PART_Border"));

            ControlTemplate template = new ControlTemplate(typeof(ImageToggleButton));
            template.VisualTree = border;
            template.Triggers.Add(mouseOver);
            template.Triggers.Add(isChecked);
            template.Seal();
            _defaultTemplate = template;
            return template;
        }
    }
}
