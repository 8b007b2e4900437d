/*
 * Enumerates the video grouping choices, with None as the default zero value.
 */
namespace Evvinor.Plugin.DeviceVideo
{
    public enum VideoGroupingKind
    {
        None,
        Year,
        Month,
        Day,
        Tag,
        Folder
    }
}
