// Stand-in for the host program's UI control library: the level of a list sort.
namespace Evvinor.UI.Controls
{
    public enum SortKind
    {
        First
    }
}
