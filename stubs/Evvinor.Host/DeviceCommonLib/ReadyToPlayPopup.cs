// Stand-in for the host program's device common library: the "ready to play" popup, with the copy's
// title, its progress and a cancel button.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Evvinor.UI.Dialogs;

namespace Evvinor.Plugin.DeviceCommonLib
{
    public class ReadyToPlayPopup : PopupFrameControl
    {
        /// <summary>
        /// Its DataContext is the page's base view model.
        /// </summary>
        public ReadyToPlayPopup()
        {
            TextBlock title = new TextBlock { Margin = new Thickness(12, 12, 12, 6) };
            title.SetBinding(TextBlock.TextProperty, "TitleAsAMediaType");

            ProgressBar progress = new ProgressBar { Minimum = 0, Maximum = 100, Width = 300, Height = 16, Margin = new Thickness(12, 0, 12, 6) };
            progress.SetBinding(RangeBase.ValueProperty, new Binding("ProgressbarforReadyToPlay") { Mode = BindingMode.OneWay });

            Button cancel = new Button { Content = "Cancel", IsCancel = true, Width = 80, Margin = new Thickness(12, 0, 12, 12), HorizontalAlignment = HorizontalAlignment.Right };
            cancel.SetBinding(ButtonBase.CommandProperty, "ReadToPlayInfoCancelCommand");

            StackPanel panel = new StackPanel();
            panel.Children.Add(title);
            panel.Children.Add(progress);
            panel.Children.Add(cancel);
            Content = panel;
        }
    }
}
