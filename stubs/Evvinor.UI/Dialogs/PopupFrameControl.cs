// Stand-in for the host program's UI control library: popup content that the popup frame can close
// and title.
using System.Windows.Controls;

namespace Evvinor.UI.Dialogs
{
    public abstract class PopupFrameControl : UserControl, IPopupFrame
    {
        private event Close _closed = null;
        private event SetTitle _titleChanged = null;

        public event Close Closed
        {
            add { _closed += value; }
            remove { _closed -= value; }
        }

        public bool DialogResult { get; set; }

        public event SetTitle TitleChange
        {
            add { _titleChanged += value; }
            remove { _titleChanged -= value; }
        }

        public void Close()
        {
            if (_closed != null)
                _closed();
        }

        public void SetTitle(string title)
        {
            if (_titleChanged != null)
                _titleChanged(title);
        }
    }
}
