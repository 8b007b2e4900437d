// Stand-in for the host program's UI control library: the window frame that hosts popup content.
using System;
using System.Windows;

namespace Evvinor.UI.Dialogs
{
    public static class EvvinorPopupFrame
    {
        public static bool? Show(Window owner, FrameworkElement content, string title, bool isModal = true)
        {
            Window window = new Window();
            window.Title = title;
            window.Content = content;
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.ResizeMode = ResizeMode.NoResize;
            window.ShowInTaskbar = false;
            if (owner != null && owner.IsLoaded)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            IPopupFrame popup = content as IPopupFrame;
            bool? popupResult = null;
            Close closeHandler = () => window.Close();
            SetTitle titleHandler = newTitle => window.Title = newTitle;
            EventHandler closedHandler = null;
            closedHandler = (sender, e) =>
            {
                window.Closed -= closedHandler;
                if (popup != null)
                {
                    popup.Closed -= closeHandler;
                    popup.TitleChange -= titleHandler;
                    popupResult = popup.DialogResult;
                }
            };
            if (popup != null)
            {
                popup.Closed += closeHandler;
                popup.TitleChange += titleHandler;
            }
            window.Closed += closedHandler;

            if (!isModal)
            {
                window.Show();
                return null;
            }
            bool? result = window.ShowDialog();
            return popup != null ? popupResult : result;
        }
    }
}
