// Stand-in for the host program's UI control library: the popup that reports a file that could not be deleted.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Evvinor.UI.Dialogs
{
    public class DeleteFailDialog : PopupFrameControl
    {
        public DeleteFailDialog()
        {
            TextBlock message = new TextBlock();
            message.TextWrapping = TextWrapping.Wrap;
            message.MaxWidth = 360;
            message.Margin = new Thickness(0, 0, 0, 16);
            message.SetBinding(TextBlock.TextProperty, new Binding("Message"));

            Button okButton = new Button();
            okButton.Content = "OK";
            okButton.IsDefault = true;
            okButton.MinWidth = 80;
            okButton.HorizontalAlignment = HorizontalAlignment.Right;
            okButton.Click += OkButton_Click;

            StackPanel panel = new StackPanel();
            panel.Margin = new Thickness(16);
            panel.Children.Add(message);
            panel.Children.Add(okButton);
            Content = panel;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
