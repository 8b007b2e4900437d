/*
 * Presents the rows of a DataView as a playlist. The base class's CurrentIndex picks a row: its
 * FilePath column supplies the path to play, and its VideoThumbnail column supplies image bytes
 * that are decoded on each read of Image. The lookup helpers map between a path, a position and a
 * row.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows.Media.Imaging;
using Evvinor.Interface.Multimedia.MediaPlay;
using System.IO;

namespace Evvinor.Plugin.DeviceVideo
{
    public class DeviceVideoPlaylistProvider : PlaylistProviderBase
    {
        private readonly string FilePathColumn = "FilePath";
        private readonly string imageColumn = "VideoThumbnail";

        public DeviceVideoPlaylistProvider(DataView dataView)
        {
            Source = dataView;
        }

        public DataRowView GetDataView(string path)
        {
            // A linear scan compares each row's FilePath ordinally and case-sensitively, and
            // returns null when no row matches.
            return Source.Cast<DataRowView>().FirstOrDefault(p => p[FilePathColumn].ToString().Equals(path)); ;
        }

        public DataRowView GetDataView(int index)
        {
            // An index that is negative or past the end gives null, which Current and Image turn
            // into a null result.
            return Source.Cast<DataRowView>().ElementAtOrDefault(index);
        }

        public int GetIndexOf(DataRowView item)
        {
            int index = 0;
            // Positions are counted in the order Source enumerates its rows. A result of -1 means
            // the row was not found.
            foreach (DataRowView row in Source)
            {
                if (row.Equals(item))
                    return index;

                index++;
            }

            return -1;
        }

        public override string Current
        {
            get
            {
                string result = null;

                DataRowView row = GetDataView(CurrentIndex);
                if (row != null)
                {
                    // The as-cast gives null instead of throwing when the cell is DBNull or holds
                    // something other than a string.
                    result = row[FilePathColumn] as string;
                }

                return result;
            }
        }

        public override BitmapImage Image
        {
            get
            {
                BitmapImage result = null;

                DataRowView row = GetDataView(CurrentIndex);
                if (row != null)
                {
                    byte[] imageBytes = row[imageColumn] as byte[];
                    if (imageBytes != null)
                    {
                        result = ByteToBitmapImage(imageBytes);
                    }
                }

                return result;
            }
        }

        private BitmapImage ByteToBitmapImage(byte[] bytes)
        {
            BitmapImage image = null;
            try
            {
                // An empty array gives null, and so does data that fails to decode, through the
                // catch below.
                if (bytes.Length > 0)
                {
                    image = new BitmapImage();
                    MemoryStream stream = new MemoryStream(bytes);
                    stream.Write(bytes, 0, bytes.Length);
                    // Writing leaves the position at the end, and the decoder reads from the
                    // current position, so the position must return to 0 first.
                    stream.Position = 0;

                    image.BeginInit();
                    image.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                    image.StreamSource = stream;
                    image.EndInit();
                }
            }
            catch
            {
                return null;
            }

            return image;
        }
    }
}
