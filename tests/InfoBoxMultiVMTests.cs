/*
 * Tests the summary shown for several selected files, built from the FileName, FileSize and
 * OriPlayTime columns of the given rows. It covers the file count, the distinct extensions in
 * first-seen order, the total size and the total play time. A true second constructor argument
 * leaves play time unavailable.
 */
using System.Collections.Generic;
using System.Data;
using Evvinor.Locale.Resources;
using Evvinor.Plugin.DeviceVideo.Popup;
using Xunit;

namespace DeviceVideo.Tests
{
    public class InfoBoxMultiVMTests
    {
        private static List<DataRowView> Rows(params string[] moreNames)
        {
            DataTable table = new DataTable();
            table.Columns.Add("FileName");
            table.Columns.Add("FileSize");
            table.Columns.Add("OriPlayTime");
            table.Rows.Add("a.mp4", "2097152", "3600");
            table.Rows.Add("b.3gp", "1048576", "125");
            // Empty size and play time. The totals below expect such a row to add nothing while
            // still counting as a file and a type.
            table.Rows.Add("c.mp4", "", "");
            foreach (string name in moreNames)
                table.Rows.Add(name, "", "");
            List<DataRowView> rows = new List<DataRowView>();
            foreach (DataRowView row in table.DefaultView)
                rows.Add(row);
            return rows;
        }

        [Fact]
        public void TotalsCountDistinctTypesSizeAndPlayTime()
        {
            InfoBoxMultiVM info = new InfoBoxMultiVM(Rows(), false);

            Assert.Equal(string.Format(Res.MNU_TotalCount, 3), info.FileCount);
            // c.mp4 repeats mp4, so the list keeps only the first occurrence and lists types in
            // row order.
            Assert.Equal("mp4, 3gp", info.FileType);
            // 2097152 + 1048576 bytes makes 3145728 bytes, which is 3 MB.
            Assert.Equal("3 MB", info.FileSize);
            // 3600 + 125 seconds makes 3725 seconds. That is 1 h 2 min 5 s, written without zero
            // padding.
            Assert.Equal("1:2:5", info.PlayTime);
        }

        [Fact]
        public void TypesAreWholeExtensionsAndANameWithoutOneAddsNone()
        {
            InfoBoxMultiVM info = new InfoBoxMultiVM(Rows("d.mp", "e"), false);

            // "mp" is listed apart from "mp4", so extensions are compared whole. "e" has no dot
            // and adds no type.
            Assert.Equal("mp4, 3gp, mp", info.FileType);
        }

        [Fact]
        public void PlayTimeIsNotAvailableOverMtp()
        {
            InfoBoxMultiVM info = new InfoBoxMultiVM(Rows(), true);

            Assert.Equal(Res.MNU_NotAvailable, info.PlayTime);
            // The size is still summed when play time is unavailable.
            Assert.Equal("3 MB", info.FileSize);
        }
    }
}
