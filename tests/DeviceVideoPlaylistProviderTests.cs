/*
 * Tests that the playlist provider reads its position, its current path and its row indexes from
 * the DataView it wraps at the time of each call. Changing the view's Sort or RowFilter afterwards
 * moves what Current and GetIndexOf return without the provider being told.
 */
using System.Data;
using Evvinor.Plugin.DeviceVideo;
using Xunit;

namespace DeviceVideo.Tests
{
    public class DeviceVideoPlaylistProviderTests
    {
        /// <summary>
        /// Three rows in unsorted order a, b, c. Two of them have Position "in" and one has
        /// "out_add1", so a filter can keep two rows or one.
        /// </summary>
        private static DataView Videos()
        {
            DataTable table = new DataTable();
            table.Columns.Add("FilePath");
            table.Columns.Add("Position");
            table.Rows.Add(@"in\a.mp4", "in");
            table.Rows.Add(@"in\b.mp4", "in");
            table.Rows.Add(@"out_add1\c.mp4", "out_add1");
            return table.DefaultView;
        }

        [Fact]
        public void CurrentFollowsTheViewsSortAndFilter()
        {
            DataView view = Videos();
            DeviceVideoPlaylistProvider playlist = new DeviceVideoPlaylistProvider(view);

            // Descending order is c, b, a, because "out_add1" sorts after "in". CurrentIndex is
            // not set here, so the assertion expects Current to read row 0 of the re-sorted view.
            view.Sort = "FilePath DESC";
            Assert.Equal(@"out_add1\c.mp4", playlist.Current);

            view.RowFilter = "Position = 'in'";
            // The filter leaves b, a under the descending sort, so index 1 is a.
            playlist.CurrentIndex = 1;
            Assert.Equal(@"in\a.mp4", playlist.Current);
        }

        [Fact]
        public void IndexOfFollowsTheViewAndAnIndexPastTheEndHasNoCurrent()
        {
            DataView view = Videos();
            DeviceVideoPlaylistProvider playlist = new DeviceVideoPlaylistProvider(view);
            DataRowView b = playlist.GetDataView(@"in\b.mp4");

            Assert.Equal(1, playlist.GetIndexOf(b));
            view.Sort = "FilePath DESC";
            // The order is now c, b, a, so b stays at index 1 for a different reason than before.
            Assert.Equal(1, playlist.GetIndexOf(b));
            view.RowFilter = "Position = 'out_add1'";
            // Only c passes this filter, so b is not in the view and the index is -1.
            Assert.Equal(-1, playlist.GetIndexOf(b));

            // The view now holds one row, so index 1 is past the end and Current gives null.
            playlist.CurrentIndex = 1;
            Assert.Null(playlist.Current);
        }
    }
}
