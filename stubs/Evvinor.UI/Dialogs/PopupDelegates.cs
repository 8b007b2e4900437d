// Stand-in for the host program's UI control library: the callbacks a popup uses to talk to its frame.
namespace Evvinor.UI.Dialogs
{
    public delegate void Close();

    public delegate void SetTitle(string title);
}
