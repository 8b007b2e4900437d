// Stand-in for the host program's UI control library: the view kinds a list can be shown in.
namespace Evvinor.UI.Controls
{
    public enum ViewType
    {
        GRID,
        THUMBNAIL,
        NONE
    }
}
