// Stand-in for the host program's UI control library: the contract between popup content and its frame window.
namespace Evvinor.UI.Dialogs
{
    public interface IPopupFrame
    {
        event Close Closed;

        void Close();

        bool DialogResult { get; set; }

        event SetTitle TitleChange;

        void SetTitle(string title);
    }
}
