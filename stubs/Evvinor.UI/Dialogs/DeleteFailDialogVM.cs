// Stand-in for the host program's UI control library: the view model of the delete-failure notice.
namespace Evvinor.UI.Dialogs
{
    public class DeleteFailDialogVM
    {
        public DeleteFailDialogVM(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
