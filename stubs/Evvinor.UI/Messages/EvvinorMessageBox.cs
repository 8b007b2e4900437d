// Stand-in for the host program's UI control library: the host's informational message box.
using System.Windows;

namespace Evvinor.UI.Messages
{
    public static class EvvinorMessageBox
    {
        public static MessageBoxResult Show(string message, string title)
        {
            Window owner = null;
            Application application = Application.Current;
            if (application != null && application.Dispatcher.CheckAccess())
            {
                Window mainWindow = application.MainWindow;
                if (mainWindow != null && mainWindow.IsLoaded && mainWindow.CheckAccess())
                {
                    owner = mainWindow;
                }
            }

            if (owner != null)
            {
                return MessageBox.Show(owner, message, title, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            return MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
