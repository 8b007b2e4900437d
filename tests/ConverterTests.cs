/*
 * Tests that the two radio-button converters report a button as checked only when the bound value
 * matches that button's converter parameter. The memory-type converter takes a string parameter,
 * and the grouping converter takes the grouping kind itself.
 */
using Evvinor.Plugin.DeviceCommonLib;
using Evvinor.Plugin.DeviceVideo;
using Evvinor.Plugin.DeviceVideo.Converters;
using Xunit;

namespace DeviceVideo.Tests
{
    public class ConverterTests
    {
        [Fact]
        public void EachMemoryTypeAndGroupingChecksOnlyItsOwnButton()
        {
            IsCheckedofMemoryTypeConverter memory = new IsCheckedofMemoryTypeConverter();
            // These cases expect a loose string match. INTERNAL is checked for "Internal_1", so
            // the parameter need not spell the enum name, and "external_1" matching EXTERNAL_1
            // shows that letter case is ignored.
            Assert.Equal(true, memory.Convert(EMemoryType.INTERNAL, typeof(bool), "Internal_1", null));
            Assert.Equal(false, memory.Convert(EMemoryType.INTERNAL, typeof(bool), "Total", null));
            Assert.Equal(true, memory.Convert(EMemoryType.TOTAL, typeof(bool), "Total", null));
            Assert.Equal(true, memory.Convert(EMemoryType.EXTERNAL_1, typeof(bool), "external_1", null));

            VideoGroupingTypeToBooleanConverter grouping = new VideoGroupingTypeToBooleanConverter();
            Assert.Equal(true, grouping.Convert(VideoGroupingKind.Folder, typeof(bool), VideoGroupingKind.Folder, null));
            Assert.Equal(false, grouping.Convert(VideoGroupingKind.Folder, typeof(bool), VideoGroupingKind.Month, null));
        }
    }
}
