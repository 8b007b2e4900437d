// Stand-in for the host program's UI control library: the view model of the delete-failure notice.
using System.ComponentModel;

namespace Evvinor.UI.Dialogs
{
    public class DeleteFailDialogVM : INotifyPropertyChanged
    {
        private string _message;

        public DeleteFailDialogVM(string message)
        {
            _message = message;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
