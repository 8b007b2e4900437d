/*
 * Turns an image file path into a small decoded bitmap for a thumbnail cell. Any failure yields
 * null, so the cell stays empty rather than breaking the binding.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Diagnostics;
using Evvinor.Plugin.DeviceVideo;

namespace Evvinor.Plugin.DeviceVideo.Converters
{
    [ValueConversion(typeof(string), typeof(System.Windows.Controls.Image))]
    public class ThumbnailConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            try
            {
                // A non-string value throws here and lands in the outer catch, which traces the
                // message.
                string imagePath = (string)value;
                FileInfo imageFile = new FileInfo(imagePath);

                try
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    // The Uri constructor needs an absolute path or URI. A relative path throws,
                    // and the inner catch returns null without tracing.
                    image.UriSource = new Uri(imagePath);
                    image.CreateOptions = BitmapCreateOptions.IgnoreColorProfile | BitmapCreateOptions.IgnoreImageCache;
                    // OnLoad reads the whole file during EndInit, so the file is not held open
                    // afterwards. IgnoreImageCache reloads the file even if the same URI was
                    // decoded before.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    // Setting only the width decodes the image 46 pixels wide, with the height
                    // scaled to keep its aspect ratio, instead of decoding the full-size frame.
                    image.DecodePixelWidth = 46;
                    image.EndInit();
                    return image;
                }
                catch (System.Exception)
                {
                    return null;
                }
            }
            catch (System.Exception e)
            {
              
                Trace.WriteLine(e.Message);
                return null;

            }
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
